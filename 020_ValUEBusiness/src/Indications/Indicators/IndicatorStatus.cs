/*
 * Status values an indicator can show, including enabled, active and yes or no.
 */
using Privito.Common.Attributes;

namespace ValUE.Business.Indications.Indicators
{
    public enum IndicatorStatus
    {
        Disabled,
        Enabled,
        Active,
        Inactive,
        Yes,
        No
    }
}
