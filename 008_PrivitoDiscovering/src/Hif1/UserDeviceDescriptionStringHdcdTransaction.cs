/*
 * Reads the user device description HDCD entity as 63 word reads and decodes the whole raw reply
 * as ASCII.
 */
using System.Text;

namespace Privito.Discovering.Hif1
{
    public class UserDeviceDescriptionStringHdcdTransaction : ReadHdcdTransaction
    {
        public UserDeviceDescriptionStringHdcdTransaction()
            : base(HdcdEntityId.UserDeviceDescriptionString, 255)
        {
        }

        public string Description => Encoding.ASCII.GetString(Data);
    }
}
