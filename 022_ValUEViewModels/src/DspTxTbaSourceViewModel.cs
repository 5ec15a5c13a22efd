/*
 * Specializes the generic TBA-source view model for the DSP Tx test-bus type and tags it as
 * TbaSourceDspTx.
 */
namespace ValUE.ViewModels
{
    public class DspTxTbaSourceViewModel : TbaSourceViewModel<Business.Hif.TestBusForTbaSourceDspTx>
    {
        public override Business.Hif.TbaSource Type => Business.Hif.TbaSource.TbaSourceDspTx;

        /// <summary>
        /// Hands TbaSourceDspTxDefault to the base constructor as its starting value.
        /// </summary>
        public DspTxTbaSourceViewModel() : base(Business.Hif.TestBusForTbaSourceDspTx.TbaSourceDspTxDefault) { }
    }
}
