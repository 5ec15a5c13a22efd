/*
 * Builds the command that turns event registration on or off for a bitmap of events, and registers
 * for all of them by default.
 */
using System.Collections.Generic;
using System.Linq;
using Privito.Common.Bytes;
using Privito.Communication;
using Privito.Communication.APhy;

namespace Privito.Discovering.APhyApp
{
    public class RegisterToEventCommand : APhyAppCommand
    {
        /// <summary>
        /// 127 sets the low seven bits, 0b1111111.
        /// </summary>
        public const uint AllEventsBitmap = 127u;

        public RegisterToEventCommand() : base(HostCmdEnum.Hst_REGISTER_TO_EVENT, 0)
        {
            Init(AllEventsBitmap);
        }

        public void Init(uint bitmap)
        {
            Init(true, bitmap);
        }

        public void Init(bool enable, uint bitmap)
        {
            // Parameter is 1 or 0 for enable, then the bitmap bytes.
            var parameters = new List<byte>();
            parameters.Add(System.Convert.ToByte(enable));
            parameters.AddRange(ByteConverter.GetBytes(bitmap));
            Parameter = parameters.ToArray();
        }

    }
}
