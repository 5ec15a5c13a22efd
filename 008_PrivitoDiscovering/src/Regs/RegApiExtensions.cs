/*
 * Gathers firmware details of an A-PHY chip from four register reads and returns them as a parsed
 * APhyFirmwareInfo.
 */
using System.Linq;
using Privito.Abstractions;
using Privito.Common.Bytes;
using Privito.Communication;
using Privito.Communication.APhy;
using Privito.Leaves;
using Privito.Regs.Protocol.APhy;

namespace Privito.Discovering.Regs
{
    public static class RegApiExtensions
    {
        public static FirmwareInfo ReadAPhyFirmwareInfo(this RegApi api, IChip chip)
        {
            var data = new byte[0];
            var firmwareInfoReg = api.ReadReg<FirmwareInfoReg>(chip);
            // The two info registers are appended in this order, first FirmwareInfoReg and then
            // FirmwareInfoExReg, and Parse reads that combined byte buffer.
            data = data.Concat(ByteConverter.GetBytes(firmwareInfoReg.Value)).ToArray();

            var firmwareInfoExReg = api.ReadReg<FirmwareInfoExReg>(chip);
            data = data.Concat(ByteConverter.GetBytes(firmwareInfoExReg.Value)).ToArray();

            // Only the low byte of the software register is kept and compared with AppRun.
            byte deviceState = (byte)api.ReadReg(chip, (uint)RegAddresses.SOFTWARE_REG_0_VA70XX);
            bool isSwProtocol = deviceState == (byte)DeviceStateEnum.AppRun;

            var va70xxSoftwareReg8 = api.ReadReg<Va70xxSoftwareReg8>(chip);
            bool isLoadedFromRom = va70xxSoftwareReg8.APhyLoadSource == APhyLoadSource.RomBoot;

            // The cast throws InvalidCastException if Parse returns a FirmwareInfo that is not an
            // APhyFirmwareInfo.
            var firmwareInfo = (APhyFirmwareInfo)FirmwareInfo.Parse(data, chip.Family);
            firmwareInfo.IsSwProtocol = isSwProtocol;
            firmwareInfo.IsLoadedFromRom = isLoadedFromRom;

            return firmwareInfo;
        }
    }
}
