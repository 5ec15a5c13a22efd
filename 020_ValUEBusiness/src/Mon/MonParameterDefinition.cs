/*
 * Immutable description of one monitored parameter: which bits of the register at Address hold it
 * and how the raw field is scaled.
 */
namespace ValUE.Business.Mon
{
   public class MonParameterDefinition
   {
      #region constructor

      public MonParameterDefinition(string name, uint address, byte startBit, byte endBit, byte fraction, byte offset, string mathFunction)
      {
         Name = name;
         Address = address;
         StartBit = startBit;
         EndBit = endBit;
         Fraction = fraction;
         Offset = offset;
         MathFunction = mathFunction;
      }

      #endregion

      #region properties

      public string Name { get; private set; }

      public uint Address { get; private set; }

      /// <summary>
      /// StartBit is the high bit and EndBit the low bit; MonRegister takes bits StartBit down to
      /// EndBit, divides by two to the power Fraction, then adds Offset.
      /// </summary>
      public byte StartBit { get; private set; }

      public byte EndBit { get; private set; }

      public byte Fraction { get; private set; }

      public byte Offset { get; private set; }

      public string MathFunction { get; private set; }

      #endregion
   }
}
