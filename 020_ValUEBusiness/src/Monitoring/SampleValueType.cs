/*
 * Tells whether a higher or a lower sample value counts as better.
 */
namespace ValUE.Business.Monitoring {
   public enum SampleValueType {
      MoreIsBetter,
      LessIsBetter
   }
}
