using System.Linq;

namespace ValUE.Business
{    
    /// <summary>
    /// Interface for reading BIST configuration from the board
    /// </summary>
    public abstract class BistApi
    {        
        /// <summary>
        /// Implementations return null fields for register values that could not be read.
        /// </summary>
        public abstract APhyBistDeviceTxConfiguration LoadConfigTx();

        public abstract APhyBistDeviceRxConfiguration LoadConfigRx();

        /// <summary>
        /// Direct register access is the only implementation this factory returns.
        /// </summary>
        public static BistApi Create(ChipPort port)
        {
            return new BistRegApi(port);
        }
    }
}
