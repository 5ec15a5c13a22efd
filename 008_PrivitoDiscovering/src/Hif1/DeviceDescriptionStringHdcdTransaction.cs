/*
 * Reads the device description HDCD entity as 63 word reads and decodes the whole raw reply as
 * ASCII.
 */
using System.Text;

namespace Privito.Discovering.Hif1
{
    public class DeviceDescriptionStringHdcdTransaction : ReadHdcdTransaction
    {
        public DeviceDescriptionStringHdcdTransaction()
            : base(HdcdEntityId.DeviceDescriptionString, 255)
        {
        }

        public string Description => Encoding.ASCII.GetString(Data);
    }
}
