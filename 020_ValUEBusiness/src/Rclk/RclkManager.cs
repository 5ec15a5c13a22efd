namespace ValUE.Business
{
    /// <summary>
    /// Recovered-clock (RCLK) handling of a network.
    /// </summary>
    public class RclkManager
    {
        public RclkManager(Network network)
        {
            Network = network;
        }

        public Network Network { get; }
    }
}
