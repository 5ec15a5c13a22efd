/*
 * Unit tests that feed hand-built byte arrays through the Privito.Abstractions parsers and check
 * the typed results. Most go through FirmwareInfo.Parse in its Storage, Register, Upt and default
 * contexts, asserting the subclass, family, version, side and flags each layout yields. The rest
 * cover the shared Empty result for unknown bytes, bank records from a flash header, and HDCP
 * protocol byte codes. Each test builds its own input, so no state is shared and order does not
 * matter.
 */
using System.Linq;
using Privito.Abstractions;

namespace Privito.Abstractions.Tests
{
    public class FirmwareInfoTests
    {
        [Fact]
        public void DecodesGen3FirmwareInfo()
        {
            // VS6320 product code, source side and full firmware, 4.1.38 revision 2, bank 3, wait state.
            var bytes = new byte[] { 0x92, 0x03, 4, 1, 38, 2, 3, 0x01 };

            var info = FirmwareInfo.Parse(bytes, FirmwareParsingContext.Storage);

            // Assert.IsType both checks and casts, so a different subclass fails here before any
            // field is compared.
            var gen3 = Assert.IsType<Gen3FirmwareInfo>(info);
            Assert.Equal(ChipFamily.VS6320, gen3.Family);
            Assert.Equal(new FirmwareVersion(4, 1, 38, 2), gen3.Version);
            Assert.Equal(ChipSide.TX, gen3.Side);
            Assert.True(gen3.IsFull);
            Assert.True(((IFirmware)gen3).IsWaitState);
            Assert.Equal(3u, gen3.Bank);
        }

        [Fact]
        public void DecodesAyalonFirmwareInfo()
        {
            // The example of AyalonFirmwareInfo: 49.3.3 is always a VCN2K.
            var info = Assert.IsType<AyalonFirmwareInfo>(FirmwareInfo.Parse(new byte[] { 0x13, 0x13, 0x30, 0x10 }));

            Assert.Equal(new FirmwareVersion(49, 3, 3), info.Version);
            Assert.Equal(ChipType.VCN2K, info.ChipType);
            Assert.True(info.IsSrc);
            Assert.Equal(ChipFamily.Gen1, info.Family);
        }

        [Fact]
        public void RegisterValueOfALaterFamilyIsTheFirstWord()
        {
            // Only the first word picks the family here; bytes 3 and 5 come out as version 3.5.0,
            // with patch 0.
            var info = FirmwareInfo.Parse(new byte[] { 0xC3, 0x00, 3, 5 }, FirmwareParsingContext.Register);

            Assert.IsType<APhyFirmwareInfo>(info);
            Assert.Equal(ChipFamily.VA7044, info.Family);
            Assert.Equal(new FirmwareVersion(3, 5, 0), info.Version);
        }

        [Fact]
        public void UptInfoReadsBackChipSideAndVersion()
        {
            var stored = FirmwareInfo.SerializeForUpt(ChipType.HawkEyeHf3Tx, ChipSide.SRC, new FirmwareVersion(6, 4, 6));
            // Readers swap the two words back before parsing, as UptHeader does.
            var bytes = stored.Skip(4).Concat(stored.Take(4)).ToArray();

            var info = FirmwareInfo.Parse(bytes, FirmwareParsingContext.Upt);

            Assert.Equal(ChipFamily.HawkEye, info.Family);
            Assert.Equal(ChipSide.Source, info.Side);
            Assert.Equal(FirmwareVersion.FW_6_4_6, info.Version);
            // A round trip: the product code read from the swapped bytes, with the type's subcode,
            // must give back HawkEyeHf3Tx.
            Assert.Equal(ChipType.HawkEyeHf3Tx, ProductCodes.ParseChipUpt(FirmwareInfo.ParseProductCode(bytes), ProductCodes.GetChipSubcode(ChipType.HawkEyeHf3Tx)));
        }

        [Fact]
        public void UnknownProductCodeGivesEmptyInfo()
        {
            // Assert.Same needs the one shared Empty instance, so an equal but new object fails.
            Assert.Same(FirmwareInfo.Empty, FirmwareInfo.Parse(Enumerable.Repeat((byte)0xFF, 8).ToArray()));
        }

        [Fact]
        public void FlashHeaderBanksCarryFamilyAndType()
        {
            // Header words: magic, version, size, active header address, bank count, then one bank.
            var header = new byte[]
            {
                0xBA, 0xDD, 0xC0, 0xDE, 0, 0, 0, 0, 0, 0, 0, 0x28, 0, 0, 0x10, 0, 0, 0, 0, 1,
                0, 0x92, 0, (byte)BankType.Upt, 0, 0, 0, 1, 0, 0x02, 0, 0, 0, 0x01, 0, 0,
            };

            // Fields are big-endian: 00 02 00 00 is the start 0x20000 and 00 01 00 00 the size
            // 0x10000.
            var bank = BankInfo.ParseFlashHeader(header).Single();

            Assert.Equal(1u, bank.Number);
            Assert.Equal(ChipFamily.VS63x0, bank.Family);
            Assert.Equal(BankType.Upt, bank.Type);
            Assert.Equal(1u, bank.ParentBankNumber);
            Assert.Equal(0x20000u, bank.StartAddress);
            Assert.Equal(0x10000u, bank.SizeB);
            // 0x92 is the family code in the bank bytes, and the same code is expected for
            // IsaacBig.
            Assert.Equal((ushort)0x92, ProductCodes.GetFamilyCode(ChipFamily.IsaacBig));
        }

        [Fact]
        public void HdcpActualProtocolCodesAreTheEnumValues()
        {
            // Raw bytes 2 and 3 must map straight onto these enum values.
            Assert.Equal(HdcpActualProtocolType.HDCP_TYPE_14H, HdcpActualProtocolTypeExtension.FromByte(2));
            Assert.Equal(HdcpActualProtocolType.HDCP_TYPE_22H, HdcpActualProtocolTypeExtension.FromByte(3));
        }
    }
}
