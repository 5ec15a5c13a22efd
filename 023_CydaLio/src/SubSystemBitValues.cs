/*
 * Tri-state setting where Default, 2, stands apart from NotUse and Use.
 */
namespace CydaLio
{
    public enum SubSystemBitValues
    {
        NotUse = 0,
        Use = 1,
        Default = 2,
    }
}
