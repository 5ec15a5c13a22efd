/*
 * Ties the shared TBA source view model to the Ethernet test-bus choices, reporting Ethernet as
 * its source and starting on EthernetChannel1.
 */
using System;
using ValUE.Business.Hif;
namespace ValUE.ViewModels {
    public class EthernetTbaSourceViewModel : TbaSourceViewModel<TestBusForTbaSourceEthernet> {
        public override TbaSource Type {
            get {
                return TbaSource.Ethernet;
            }
        }
        public EthernetTbaSourceViewModel() : base(TestBusForTbaSourceEthernet.EthernetChannel1) {
        }
    }
}
