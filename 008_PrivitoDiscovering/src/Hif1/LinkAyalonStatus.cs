/*
 * Link states 0 to 3. Locked aliases HDBaseTActive, value 1.
 */
namespace Privito.Discovering.Hif1;

public enum LinkAyalonStatus : byte
{
    NoActive,
    HDBaseTActive,
    LPPFActive,
    FallbackActive,
    Locked = HDBaseTActive,
}
