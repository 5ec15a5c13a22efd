/*
 * Reads the 8-byte firmware version HDCD entity in two word reads; FwVersion parses the raw reply
 * through FirmwareInfo.Parse on each access.
 */
using Privito.Abstractions;

namespace Privito.Discovering.Hif1
{
    public class FirmwareInfoHdcdTransaction : ReadHdcdTransaction
    {
        public FirmwareInfoHdcdTransaction()
            : base(HdcdEntityId.EntityFwVersion /* Read 0xBE1F version entity */, 8)
        {
        }

        public FirmwareInfo FwVersion
        {
            get
            {
                return FirmwareInfo.Parse(Data);
            }
        }
    }
}
