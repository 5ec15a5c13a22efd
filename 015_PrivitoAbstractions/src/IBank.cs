/*
 * Read-only view of one numbered bank, its memory range, parent bank number and firmware.
 */
namespace Privito.Abstractions
{
    public interface IBank
    {
        uint Number { get; }
        BankType Type { get; }
        IFirmware Firmware { get; }
        uint StartAddress { get; }
        uint SizeB { get; }
        uint ParentBankNumber { get; }
    }
}
