/*
 * Event for the FIFO event code, marked dynamic-size so its payload length need not equal Size.
 */
using Privito.Communication.APhy;
using Privito.Communication.APhyApp;

namespace Privito.Discovering.APhyApp
{
    public class FifoEvent : APhyAppEvent
    {
        public FifoEvent() : base(Va70xxEventEnum.Fifo)
        {
        }

        protected override bool IsDynamicSize => true;
    }
}
