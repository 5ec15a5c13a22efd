/*
 * Decodes the 64-byte reply as ASCII and builds a new SpidermanFirmwareInfo from that text on each
 * read of Version.
 */
using System;
using System.Text;
using Privito.Abstractions;
using Privito.Leaves;

namespace Privito.Discovering.Hif
{
    public class SiI9396FWVersionLeaf : Leaf
    {
        public SiI9396FWVersionLeaf()
            : base((LeafAddress)LeafAddresses.SiI9396FWVersion, 0x40)
        {
        }

        public SpidermanFirmwareInfo Version
        {
            get
            {
                CheckIsValid();
                return new SpidermanFirmwareInfo(Encoding.ASCII.GetString(Data));
            }
        }
    }
}
