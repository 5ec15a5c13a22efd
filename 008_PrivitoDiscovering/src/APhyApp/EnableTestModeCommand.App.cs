/*
 * Command that enables a test mode on an APhy port; Parameter is two bytes, the port id and then
 * the test id.
 */
using Privito.Communication.APhy;

namespace Privito.Discovering.APhyApp
{
    public class EnableTestModeCommand : APhyAppCommand
    {
        public EnableTestModeCommand() : base(HostCmdEnum.APhyPortEnableTestMode, 0)
        {
        }

        public EnableTestModeCommand(APhyPortEnum portId, APhyPortTestMode testId) : base(HostCmdEnum.APhyPortEnableTestMode, 0)
        {
            Init(portId, testId);
        }

        /// <summary>
        /// Can be called after the parameterless constructor to set or replace both bytes.
        /// </summary>
        public void Init(APhyPortEnum portId, APhyPortTestMode testId)
        {
            Parameter = new byte[] { (byte)portId, (byte)testId };
        }
    }
}
