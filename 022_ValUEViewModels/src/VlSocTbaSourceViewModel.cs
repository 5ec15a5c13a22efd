/*
 * VlSoc variant of the TBA source view model, which reports VlSoc as its source and starts on
 * FlexRay.
 */
namespace ValUE.ViewModels {
    using System;
    using ValUE.Business.Hif;
    public class VlSocTbaSourceViewModel : TbaSourceViewModel<TestBusForTbaSourceVlSoc> {
        public override TbaSource Type {
            get {
                return TbaSource.VlSoc;
            }
        }
        /// <summary>
        /// Always false, whatever bus is currently selected.
        /// </summary>
        public override bool IsTestBusSelectEnabled {
            get {
                return false;
            }
        }
        public VlSocTbaSourceViewModel() : base(TestBusForTbaSourceVlSoc.FlexRay) {
        }
    }
}
