/*
 * Describes the received-power measurement flag as "average power" or "OMA".
 */
using Privito.Helpers;

namespace ValUE.Business
{
    public static class SfpDiadTypesHelper
    {
        public static string GetStringValue(this SfpDiagTypes type) => type.HasFlag(SfpDiagTypes.ReceivedPowerMeasurementAsAvgPower) ? "average power" : "OMA";
    }
}
