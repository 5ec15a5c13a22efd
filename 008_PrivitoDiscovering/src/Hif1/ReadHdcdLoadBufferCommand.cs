/*
 * Opens every HDCD read; EntityId is written into the argument through the two-byte helper.
 * EntityLength is the first reply byte, so it needs Data set by a standalone RunCommand.
 */
using Privito.Communication.Hif1;

namespace Privito.Discovering.Hif1
{
    public class ReadHdcdLoadBufferCommand : Hif1Command
    {
        public ReadHdcdLoadBufferCommand()
            : base(Hif1CommandType.ReadHdcdLoadBuffer)
        {
        }

        public ushort EntityId
        {
            get
            {
                return GetArgumentUInt16();
            }
            set
            {
                SetArgumentUInt16(value);
            }
        }

        public uint EntityLength
        {
            get
            {
                return Data[0];
            }
        }
    }
}
