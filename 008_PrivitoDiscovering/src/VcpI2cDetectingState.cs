/*
 * I2C VCP detecting state. It runs the shared VCP probe over the VCPI2C protocol transport.
 */
using Privito.Communication;

namespace Privito.Discovering
{
    public class VcpI2cDetectingState : VcpDetectingState
    {
        public VcpI2cDetectingState(LocalDetector detector) : base(detector)
        {
        }

        public override ProtocolType Protocol => ProtocolType.VCPI2C;
    }
}
