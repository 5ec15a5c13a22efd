/*
 * Settings by position, None zero through NotAvailable thirteen, followed by aliases, several for
 * one value.
 */
namespace Privito.Abstractions
{
    public enum PamMode
    {
        None,
        PAM_VAL_16,
        PAM_VAL_12,
        PAM_VAL_8,
        PAM_VAL_4,
        PAM_VAL_2,
        Pam3,
        Pam1,
        PAM2_32p4G,
        On,
        Off,
        Gated,
        Swing,
        NotAvailable,
        /// <summary>
        /// PAM_16 and Pam16 both equal PAM_VAL_16 (one), and PAM_4, PAM4 and Pam4 all equal
        /// PAM_VAL_4 (four).
        /// </summary>
        PAM_16 = PAM_VAL_16,
        Pam16 = PAM_VAL_16,
        PAM_8 = PAM_VAL_8,
        PAM_4 = PAM_VAL_4,
        PAM4 = PAM_VAL_4,
        Pam4 = PAM_VAL_4,
        PAM2 = PAM_VAL_2,
        PAM3 = Pam3,
        Ternary = Pam3,
    }
}
