/*
 * Turns a UsbMode into the text shown to users. Listed modes get a spelled-out name, for example
 * USBMixture becomes "USB 2.0/3.0".
 */
namespace Privito.Abstractions
{
    public static class UsbModeExtensions
    {
        public static string GetFullName(this UsbMode mode)
        {
            switch (mode)
            {
                case UsbMode.UsbHub: return "USB Hub";
                case UsbMode.UsbHost: return "USB Host";
                case UsbMode.UsbDevice: return "USB Device";
                case UsbMode.UsbProxy: return "USB Proxy";
                case UsbMode.USB2: return "USB 2.0";
                case UsbMode.USB3: return "USB 3.0";
                case UsbMode.USBExtend: return "USB Extend";
                case UsbMode.USBMixture: return "USB 2.0/3.0";
                case UsbMode.NotS2P: return "Not S2P";
                // Any unlisted mode shows its enum member name unchanged.
                default: return mode.ToString();
            }
        }
    }
}
