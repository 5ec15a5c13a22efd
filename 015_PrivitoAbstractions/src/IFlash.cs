/*
 * Flash layout and bank state; the current and active bank and UPT values are nullable, so callers
 * must handle a missing value, and bank size and offset are looked up by bank number.
 */
namespace Privito.Abstractions
{
    public interface IFlash
    {
        BankCollection Banks { get; }
        byte? CurrentBank { get; }
        byte? CurrentUpt { get; }
        byte? ActiveBank { get; }
        byte? ActiveUpt { get; }
        uint FullSize { get; }
        uint SectorSize { get; }

        uint GetBankSize(uint bank);
        uint GetBankOffset(uint bank);
    }
}
