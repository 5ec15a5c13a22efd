/*
 * Quality grades for a sample, from Ideal to Fail, plus two states without a graded value.
 */
namespace ValUE.Business.Monitoring {
   public enum SampleQuality {
      Ideal = 0,
      Pass = 1,
      Margin = 2,
      Fail = 3,
      NA = 4,
      NoSignal = 5,
      /// <summary>
      /// Ok is an alias with the same value as Pass, which is 1.
      /// </summary>
      Ok = Pass
   }
}
