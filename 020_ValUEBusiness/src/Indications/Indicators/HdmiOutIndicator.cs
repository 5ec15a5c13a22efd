
/*
 * Fixes the indicator type to Out; everything else comes from HdmiInOutIndicator.
 */
namespace ValUE.Business.Indications.Indicators
{
    public class HdmiOutIndicator : HdmiInOutIndicator
    {
        protected override IndicatorType Type => IndicatorType.Out;
    }
}
