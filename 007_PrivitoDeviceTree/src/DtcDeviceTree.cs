using System;
using System.Linq;
using Privito.Communication;
using Privito.Communication.Shells;
using Privito.DeviceTree.Dts;

namespace Privito.DeviceTree
{
    /// <summary>
    /// A DTC based implementation of the device tree
    /// </summary>
    public class DtcDeviceTree : IDeviceTree
    {
        IShell _shell;

        /// <summary>
        /// Stays null until the first Root access, then holds the parsed tree for the life of this
        /// object.
        /// </summary>
        IDeviceTree _dt;

        /// <summary>
        /// Creates a new instance
        /// </summary>
        /// <param name="shell">The shell to read the device tree information from</param>
        public DtcDeviceTree(IShell shell)
        {
            _shell = shell;
        }

        #region IDeviceTree

        /// <summary>
        /// Gets the hardware description root node
        /// </summary>
        public IDtNode Root 
        {
            get
            {
                // Parsing is deferred so the remote command only runs once Root is actually
                // needed.
                EnsureCreated();
                return _dt.Root;
            }
        }

        private void EnsureCreated()
        {
            // Once parsed the tree is reused; a failed attempt leaves it null, so the next access
            // runs the command again.
            if (_dt != null)
            {
                return;
            }
            string outBuffer, errBuffer;
            // The device tree compiler reads the live tree from the file system view and writes
            // DTS text to standard output.
            var res = _shell.Execute("dtc -I fs -O dts -f -o- /proc/device-tree", out outBuffer, out errBuffer);
            // Any nonzero exit status is treated as failure, and the error stream is put into the
            // message.
            if (res != 0)
            {
                throw new Exception($"Failed to get DeviceTree. Exit status: {res}. Error: {errBuffer}.");
            }
            _dt = DtsParser.Parse2(outBuffer);
        }
        #endregion
    }
}
