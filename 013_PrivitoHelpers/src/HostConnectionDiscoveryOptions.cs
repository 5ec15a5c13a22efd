namespace Privito.Helpers {
  public class HostConnectionDiscoveryOptions {
    public bool Recursive { get; set; }
    public bool UartEnabled { get; set; }
    public bool I2cEnabled { get; set; }
    public bool HidEnabled { get; set; }
    public bool AcmpEnabled { get; set; }

    /// <summary>
    /// Custom I2C device addresses.
    /// </summary>
    /// <remarks>
    /// Default value: 0x28 (0x50 in write mode) and 0x29 (0x51 in write mode)
    /// </remarks>
    public byte[] I2cAddresses { get; set; } = new byte[] { 0x28, 0x29 };

    public HostConnectionDiscoveryOptions() {
    }
  }
}
