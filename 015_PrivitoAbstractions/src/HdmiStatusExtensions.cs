/*
 * Gives display text for the three HDMI status values, NoHdmi, HdmiOn and HdcpOn. Any other value,
 * such as an unnamed number cast to HdmiStatus, throws ArgumentOutOfRangeException rather than
 * returning a fallback.
 */
using System;

namespace Privito.Abstractions
{
    public static class HdmiStatusExtensions
    {
        #region Public functions

        public static string GetDisplayValue(this HdmiStatus status)
        {
            switch (status)
            {
                case HdmiStatus.NoHdmi:
                    return "No HDMI";
                case HdmiStatus.HdmiOn:
                    return "HDMI On";
                case HdmiStatus.HdcpOn:
                    return "HDCP On";
                default:
                    throw new ArgumentOutOfRangeException($"Unknown enum member: {status}.");
            }
        }

        #endregion Public functions
    }
}
