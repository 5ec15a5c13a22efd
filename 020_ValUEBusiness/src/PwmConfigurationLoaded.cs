/*
 * Message carrying a PwmBase; the parameterless constructor leaves Pwm null.
 */
namespace ValUE.Business
{
    public class PwmConfigurationLoaded
    {
        public PwmBase Pwm { get; private set; }
        
        public PwmConfigurationLoaded(PwmBase entity)
        {
            Pwm = entity;
        }

        public PwmConfigurationLoaded()
        {
        }
    }
}
