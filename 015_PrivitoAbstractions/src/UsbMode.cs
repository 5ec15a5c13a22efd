namespace Privito.Abstractions
{
    /// <summary>
    /// None is zero; values follow declaration order.
    /// </summary>
    public enum UsbMode
    {
        None,
        UsbHub,
        UsbHost,
        UsbDevice,
        UsbProxy
    }
}
