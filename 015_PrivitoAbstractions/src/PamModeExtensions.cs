/*
 * Gives display text for each PAM mode and throws ArgumentException for any value that is not
 * named in the switch.
 */
using System;

namespace Privito.Abstractions
{
    public static class PamModeExtensions
    {
        public static string GetDisplayValue(this PamMode pam)
        {
            switch (pam)
            {
                case PamMode.None:
                    // Both None and NotAvailable display as "N/A", so the label alone cannot tell
                    // them apart.
                    return "N/A";

                case PamMode.PAM_VAL_16:
                    return "PAM16";

                case PamMode.PAM_VAL_12:
                    return "PAM12";

                case PamMode.PAM_VAL_8:
                    return "PAM8";

                case PamMode.PAM_VAL_4:
                    return "PAM4";

                case PamMode.PAM_VAL_2:
                    return "PAM2";

                case PamMode.Pam3:
                    return "PAM3";

                case PamMode.Pam1:
                    return "PAM1";

                case PamMode.PAM2_32p4G:
                    return "PAM2 32.4G";

                case PamMode.On:
                case PamMode.Off:
                case PamMode.Gated:
                case PamMode.Swing:
                    // These four modes show their enum member names unchanged, such as "Gated".
                    return pam.ToString();

                case PamMode.NotAvailable:
                    return "N/A";

                default:
                    // An unlisted member throws rather than falling back, so each new PamMode
                    // needs a case here.
                    throw new ArgumentException("Unknown enum member: " + pam.ToString());
            }
        }
    }
}
