/*
 * Message published after a port's I2C mapping entry has been cleared, carrying the port and the
 * entry.
 */
using Privito.Discovering;

namespace ValUE.Business
{
    public class APhyI2cClearMappingEvent
    {
        public APhyI2cMappingInfo Data { get; }
        public ChipPort Port { get; }

        public APhyI2cClearMappingEvent(ChipPort port, APhyI2cMappingInfo data)
        {
            this.Data = data;
            this.Port = port;
        }
    }
}
