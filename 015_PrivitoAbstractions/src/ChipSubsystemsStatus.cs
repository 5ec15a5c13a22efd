namespace Privito.Abstractions
{
    /// <summary>
    /// Which subsystems of a chip are enabled: HDBaseT, HDI in and HDI out.
    /// </summary>
    public class ChipSubsystemsStatus
    {
        public ChipSubsystemsStatus(bool hdbt, bool hdiIn, bool hdiOut)
        {
            HdbtEnabled = hdbt;
            HdiInEnabled = hdiIn;
            HdiOutEnabled = hdiOut;
        }

        public bool HdbtEnabled { get; }
        public bool HdiInEnabled { get; }
        public bool HdiOutEnabled { get; }
    }
}
