
/*
 * Fixes the indicator type to In; everything else comes from HdmiInOutIndicator.
 */
namespace ValUE.Business.Indications.Indicators
{
    public class HdmiInIndicator : HdmiInOutIndicator
    {
        protected override IndicatorType Type => IndicatorType.In;
    }
}
