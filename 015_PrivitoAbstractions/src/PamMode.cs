namespace Privito.Abstractions
{
    /// <summary>
    /// None is zero; the remaining members go from 16 down to 2.
    /// </summary>
    public enum PamMode
    {
        None,
        PAM_VAL_16,
        PAM_VAL_12,
        PAM_VAL_8,
        PAM_VAL_4,
        PAM_VAL_2
    }
}
