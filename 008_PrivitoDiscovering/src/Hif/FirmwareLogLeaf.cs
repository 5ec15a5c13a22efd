/*
 * Shared base for the remote log and log history leaves, which differ only in their address. The
 * base picks a read size from the chip family and firmware version, and marks the leaf as variable
 * in size and firmware specific. It also splits the returned bytes into log messages.
 */
using System.Collections.Generic;
using Privito.Common.Bytes;
using Privito.Communication.Logger;
using Privito.Leaves;
using Privito.Abstractions;

namespace Privito.Discovering.Hif
{
    public abstract class FirmwareLogBaseLeaf : Leaf
    {
        public FirmwareLogBaseLeaf(LeafAddress address) : base(address)
        {
        }

        /// <summary>
        /// HDBaseT3 reads 1000 bytes, or 512 when its HDBaseT partner is a local HDBaseT2 chip.
        /// AyalonSeries1 reads 440 bytes from FW_2_3_20 onward and 480 before that. Every other
        /// family reads 440.
        /// </summary>
        protected override ushort DefaultSize
        {
            get
            {
                switch (Firmware.Family)
                {
                    case ChipFamily.HDBaseT3:
                        var partner = Chip.HdbtPartner;
                        if (partner != null && partner.Family == ChipFamily.HDBaseT2 && partner.IsLocal)
                        {
                            // HDBaseT 3 can't handle more bytes on local HDBaseT 2 chips
                            return 512;
                        }
                        else
                        {
                            return 1000;
                        }
                    case ChipFamily.AyalonSeries1:
                        return Firmware.Version >= FirmwareVersion.FW_2_3_20 ? (ushort)440 : (ushort)480; // FW-12735: Log Size Support
                    default:
                        return 440;
                }
            }
        }

        protected override bool IsDynamicSize => true;

        protected override bool IsFirmwareSpecific => true;

        public FirmwareLogMessage[] ParseMessages()
        {
            CheckIsValid();

            var messages = new List<FirmwareLogMessage>();
            var reader = new ByteReader(Data);
            // Data is a run of length-prefixed records: a size byte followed by that many bytes.
            // So 02 AA BB 01 CC yields two messages, AA BB and CC, and a size byte of zero yields
            // an empty message.
            while (reader.BytesLeft > 0)
            {
                var size = reader.ReadByte();
                var message = new FirmwareLogMessage(reader.ReadBytes(size));
                messages.Add(message);
            }

            return messages.ToArray();
        }
    }

    public class RemoteLogLeaf : FirmwareLogBaseLeaf
    {
        public RemoteLogLeaf() : base(LeafAddresses.RemoteLog)
        {
        }
    }

    public class LogHistoryLeaf : FirmwareLogBaseLeaf
    {
        public LogHistoryLeaf() : base(LeafAddresses.LogHistory)
        {
        }
    }
}
