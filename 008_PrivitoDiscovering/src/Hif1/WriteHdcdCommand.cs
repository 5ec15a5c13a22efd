/*
 * Closes an HDCD write and is queued after the buffer loads; EntityId is written into the argument
 * through the two-byte helper.
 */
using Privito.Communication.Hif1;

namespace Privito.Discovering.Hif1
{
    public class WriteHdcdCommand : Hif1Command
    {
        public WriteHdcdCommand()
            : base(Hif1CommandType.WriteHdcd)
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
    }
}
