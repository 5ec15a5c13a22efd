/*
 * Reads one word of an HDCD entity after a preceding load-buffer command; the first argument byte
 * holds the word index.
 */
using Privito.Communication.Hif1;

namespace Privito.Discovering.Hif1
{
    public class ReadHdcdCommand : Hif1Command
    {
        public ReadHdcdCommand()
            : base(Hif1CommandType.ReadHdcd)
        {
        }

        public byte Index
        {
            get
            {
                return Argument[0];
            }
            set
            {
                Argument[0] = value;
            }
        }
    }
}
