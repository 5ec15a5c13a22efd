namespace ValUE.Business
{
    /// <summary>
    /// A PWM output of a chip.
    /// </summary>
    public abstract class PwmBase
    {
        protected PwmBase(Chip chip)
        {
            Chip = chip;
        }

        public Chip Chip { get; }
    }
}
