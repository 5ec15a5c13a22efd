/*
 * Specializes the generic TBA-source view model for the DSP Rx test-bus type and tags it as
 * TbaSourceDspRx.
 */
namespace ValUE.ViewModels
{
    public class DspRxTbaSourceViewModel : TbaSourceViewModel<Business.Hif.TestBusForTbaSourceDspRx>
    {
        public override Business.Hif.TbaSource Type => Business.Hif.TbaSource.TbaSourceDspRx;

        /// <summary>
        /// Hands TbaSourceDspRxDefault to the base constructor as its starting value.
        /// </summary>
        public DspRxTbaSourceViewModel() : base(Business.Hif.TestBusForTbaSourceDspRx.TbaSourceDspRxDefault) { }
    }
}
