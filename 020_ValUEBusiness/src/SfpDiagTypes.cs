/*
 * Flag bits of an SFP diagnostic type byte, each with display text. Members combine with bitwise
 * OR, and the bits 0x80, 0x02 and 0x01 have no member.
 */
using System;
using System.ComponentModel;

namespace ValUE.Business
{
    [Flags]
    public enum SfpDiagTypes : byte
    {
        [Description("Digital diagnostic monitoring implemented")]
        DigitalDiagnosticMonitoringImplemented = 0x40,

        [Description("Internally calibrated")]
        InternallyCalibrated = 0x20,

        [Description("Externally calibrated")]
        ExternallyCalibrated = 0x10,

        /// <summary>
        /// A set bit means average power and a clear bit means OMA, so the bit's absence carries
        /// meaning too.
        /// </summary>
        [Description("Received power measurement type: 0=OMA, 1=average power")]
        ReceivedPowerMeasurementAsAvgPower = 0x08,

        [Description("Address change required")]
        AddressChangeRequired = 0x04
    }
}
