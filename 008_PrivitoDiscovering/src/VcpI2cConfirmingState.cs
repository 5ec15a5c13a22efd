/*
 * I2C VCP confirming state. It runs the same probe as I2C detection but with UseRetry turned on.
 */
using Privito.Communication;

namespace Privito.Discovering
{
    public class VcpI2cConfirmingState : VcpI2cDetectingState
    {
        public VcpI2cConfirmingState(LocalDetector detector) : base(detector)
        {
        }

        public override bool UseRetry => true;
    }
}
