/*
 * Queries a port's gear state and unpacks the five reply bytes into an APhyMonitorGear. The size 5
 * given to the base constructor matches the five bytes that Info reads.
 */
using Privito.Communication.APhy;

namespace Privito.Discovering.APhyApp
{
    public class APhyMonitorGearCommand : APhyAppCommand
    {
        #region Constructors

        public APhyMonitorGearCommand()
            : base(HostCmdEnum.HOST_CMD_APHY_MONITOR_GEAR, 5)
        {
        }

        public APhyMonitorGearCommand(APhyPortEnum port)
            : base(HostCmdEnum.HOST_CMD_APHY_MONITOR_GEAR, 5) => Init(port);

        #endregion

        public APhyMonitorGear Info
        {
            get
            {
                CheckIsValid();
                // Each reply byte maps to one field by position, from Data[0] to maxGear through
                // Data[4] to gl3p2Selected. The order of the fields must therefore follow the
                // reply layout.
                return new APhyMonitorGear
                    {
                        maxGear = Data[0],
                        profile2Support = Data[1],
                        gl3p2Support =  Data[2],
                        gearSelect =  Data[3],
                        gl3p2Selected = Data[4]
                    };
            }
        }

        #region Public methods

        public void Init(APhyPortEnum port) => Parameter = new byte[] { (byte)port };

        #endregion
    }
}
