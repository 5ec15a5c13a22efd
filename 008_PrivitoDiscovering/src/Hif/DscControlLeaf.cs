/*
 * Builds DSC control commands for a port. Each method replaces the leaf's payload with bytes
 * parsed from a hex string: the port comes first, then fixed bytes, then the flash address or the
 * write data where the command needs them.
 */
using System.Collections.Generic;
using Privito.Common;
using Privito.Leaves;

namespace Privito.Discovering.Hif
{
    public class DscControlLeaf : Leaf
    {
        public DscControlLeaf()
            : base(LeafAddresses.DscControl)
        {
        }

        public DscControlLeaf(ushort size)
            : base(LeafAddresses.DscControl, size)
        {
        }

        public void FlashInit(byte port)
        {
            // Worked example: port 3 gives "0300011FA001", which becomes the bytes 03 00 01 1F A0
            // 01.
            Data = HexString.ToBytes(string.Format("{0:X2}00011FA001", port));
        }

        public void StartRead(byte port, uint address)
        {
            // X6 writes the address as six hex digits, most significant first, so 0x1234 becomes
            // the three bytes 00 12 34.
            Data = HexString.ToBytes(string.Format("{0:X2}00041F9003{1:X6}", port, address));
        }

        public void Read(byte port, byte size)
        {
            // Read leaves Data unchanged; it sets the expected reply Size and puts the command
            // into Parameter instead.
            Size = size;
            Parameter = HexString.ToBytes(string.Format("{0:X2}00{1:X2}1F95", port, size));
        }

        public void EnableWrite(byte port)
        {
            Data = HexString.ToBytes(string.Format("{0:X2}00011F9006", port));
        }

        public void StartWrite(byte port, uint address)
        {
            Data = HexString.ToBytes(string.Format("{0:X2}00041F9002{1:X6}", port, address));
        }

        public void Write(byte port, byte[] data)
        {
            List<byte> byteList = new List<byte>();
            // The data length is written as four hex digits (two bytes, high byte first), so 16
            // bytes gives 00 10; the raw data follows.
            byteList.AddRange(HexString.ToBytes(string.Format("{0:X2}{1:X4}1F94", port, data.Length)));
            byteList.AddRange(data);
            Data = byteList.ToArray();
        }

        public void Erase(byte port)
        {
            Data = HexString.ToBytes(string.Format("{0:X2}00011F9060", port));
        }
    }
}
