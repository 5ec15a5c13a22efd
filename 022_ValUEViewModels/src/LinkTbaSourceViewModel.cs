/*
 * Link-bus variant of the TBA source view model, which reports Link as its source and starts on
 * LinkSegment11.
 */
namespace ValUE.ViewModels {
    using System;
    using ValUE.Business.Hif;
    public class LinkTbaSourceViewModel : TbaSourceViewModel<TestBusForTbaSourceLink> {
        public override TbaSource Type {
            get {
                return TbaSource.Link;
            }
        }
        public LinkTbaSourceViewModel() : base(TestBusForTbaSourceLink.LinkSegment11) {
        }
        /// <summary>
        /// Re-evaluated on each read, it is true only while LinkSegment25 is selected, so it starts
        /// false on the LinkSegment11 default.
        /// </summary>
        public override bool IsPcsCfgEnabled {
            get {
                return TestBusSelect == TestBusForTbaSourceLink.LinkSegment25;
            }
        }
    }
}
