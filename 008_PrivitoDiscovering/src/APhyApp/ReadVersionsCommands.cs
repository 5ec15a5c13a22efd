/*
 * Sends READ_VERSIONS with a one-byte version selector and turns the reply into text. Each
 * concrete subclass fixes the selector to App, DriverLib, Driver or Fw; All is defined but has no
 * subclass here. The command is created with size 255 and marked dynamic, and VersionString
 * decodes the reply as ASCII.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Privito.Communication.APhy;

namespace Privito.Discovering.APhyApp
{
    public abstract class ReadVersionCommand : APhyAppCommand
    {
        public enum VersionType : byte
        {
            All = 0,
            App = 1,
            DriverLib = 2,
            Driver = 3,
            Fw = 4,
        }

        public ReadVersionCommand(VersionType type)
            : base(HostCmdEnum.READ_VERSIONS, 255)
        {
            Parameter = new byte[] { (byte)type };
        }

        protected override bool IsDynamicSize => true;

        public string VersionString
        {
            get
            {
                // Stops at the first zero byte, so anything after it is dropped; with no zero
                // byte, all of Data is decoded.
                List<byte> res = new List<byte>();
                foreach (var b in Data)
                {
                    if (b == 0) // '\0'
                    {
                        break;
                    }
                    res.Add(b);
                }
                return Encoding.ASCII.GetString(res.ToArray());
            }
        }
    }

    public class ReadAppVersionCommand : ReadVersionCommand
    {
        public ReadAppVersionCommand()
            : base(VersionType.App)
        {
        }
    }

    public class ReadDriverLibVersionCommand : ReadVersionCommand
    {
        public ReadDriverLibVersionCommand()
            : base(VersionType.DriverLib)
        {
        }
    }

    public class ReadDriverVersionCommand : ReadVersionCommand
    {
        public ReadDriverVersionCommand()
            : base(VersionType.Driver)
        {
        }
    }

    public class ReadFwVersionCommand : ReadVersionCommand
    {
        public ReadFwVersionCommand()
            : base(VersionType.Fw)
        {
        }
    }
}
