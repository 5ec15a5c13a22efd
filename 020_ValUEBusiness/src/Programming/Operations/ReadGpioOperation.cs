/*
 * Reads a chip's GPIO bitmap and stores it on the chip as VirtualUptGpio, setting it to null if
 * the read throws. It prefers the firmware's virtual GPIO bitmap leaf. Otherwise it reads the
 * flash header of bank 0 and, for header version 2 or later, takes the GPIO word from the header's
 * additional-info area.
 */
using System;
using System.Linq;
using Privito.Communication.Hif;
using Privito.Discovering;
using Privito.Discovering.Hif;
using Privito.Images;
using ValUE.Common.Utilities;

namespace ValUE.Business.Programming.Operations {
    public class ReadGpioOperation : ProgrammingOperation {
        public ReadGpioOperation(Chip chip) : base(chip, ProgrammingConfig.Default) { }

        public override string Name => "Read GPIO";

        protected override void ExecuteInternal() {
            try {
                Chip.VirtualUptGpio = ReadGpio();
            } catch {
                // The value is cleared before rethrowing, so a bitmap from an earlier read does
                // not stay on the chip after a failed one.
                Chip.VirtualUptGpio = null;
                throw;
            }
        }

        private GpioInfo ReadGpio() {
            var api = new HifApi(Chip.ActiveTransport);

            // Get GPIO using virtual GPIO bitmap leaf if supported
            if (Chip.Firmware.Supports(LeafAddresses.VirtualGpioBitmap)) {
                return new GpioInfo(api.Get<VirtualGpioBitmapLeaf>(Chip, false).GpioBitmap);
            }

            // Get header of image at bank 0
            var header = FlashHeaderImage.Parse(api.GetBankHeader(Chip, 0));
            // Headers below version 2 are not read further, so the method falls through and
            // returns null.
            if (header.HeaderVersion >= 2) {
                // Read full header
                var headerLeaf = new EpromLeaf();
                // The first parse only supplies the header size; the whole header is then read to
                // obtain AdditionalInfoAddress.
                headerLeaf.InitRead(0, 0, (ushort)header.HeaderSize);
                api.Set(Chip, headerLeaf, false);
                var fullHeader = FlashHeaderImage.Parse(headerLeaf.Data);

                // Read GPIO
                var gpioLeaf = new EpromLeaf();
                gpioLeaf.InitRead(0, fullHeader.AdditionalInfoAddress, 16);
                api.Set(Chip, gpioLeaf, false);
                // The four bytes at offset 12 are reversed before BitConverter, so on a
                // little-endian host the bytes 00 00 01 02 become 0x00000102.
                var gpioBitmap = BitConverter.ToUInt32(gpioLeaf.Data.SubArray(12, 4).Reverse().ToArray(), 0);
                return new GpioInfo(gpioBitmap);
            }

            // Virtual GPIO bitmap leaf not supported and no GPIO bitmap in flash header of bank 0
            return null;
        }
    }
}
