/*
 * Answers questions about an adaptor type through independent switches that share no state: its
 * display name, the adaptor at the other end, its direction and its session type. A type that a
 * switch does not list falls to that switch's default. A new TAdaptorType member therefore gets
 * itself as partner, no direction and no session type until a case is added to each switch.
 */
namespace Privito.Abstractions
{
    public static class TAdaptorTypeExtensions
    {
        /// <summary>
        /// Upper-cases the member name, as SessionType does.
        /// </summary>
        public static string GetDisplayingName(this TAdaptorType type) => type.ToString().ToUpper();

        /// <summary>
        /// The adaptor at the other end of a session: Tx and Rx, master and slave swap; other
        /// types pair with themselves.
        /// </summary>
        public static TAdaptorType GetPartnerType(this TAdaptorType type)
        {
            switch (type)
            {
                case TAdaptorType.SPdifTx: return TAdaptorType.SPdifRx;
                case TAdaptorType.SPdifRx: return TAdaptorType.SPdifTx;
                case TAdaptorType.IrTx: return TAdaptorType.IrRx;
                case TAdaptorType.IrRx: return TAdaptorType.IrTx;
                case TAdaptorType.I2STx: return TAdaptorType.I2SRx;
                case TAdaptorType.I2SRx: return TAdaptorType.I2STx;
                case TAdaptorType.I2CMaster: return TAdaptorType.I2CSlave;
                case TAdaptorType.I2CSlave: return TAdaptorType.I2CMaster;
                default: return type;
            }
        }

        /// <summary>
        /// Tx halves and I2CMaster count as Tx; Rx halves, I2CSlave and HdmiRx count as Rx. Every
        /// pair from GetPartnerType gets opposite directions, except HdmiRx, whose partner is
        /// itself.
        /// </summary>
        public static TAdaptorDirection GetDirection(this TAdaptorType type)
        {
            switch (type)
            {
                case TAdaptorType.SPdifTx:
                case TAdaptorType.IrTx:
                case TAdaptorType.I2STx:
                case TAdaptorType.I2CMaster:
                    return TAdaptorDirection.Tx;
                case TAdaptorType.SPdifRx:
                case TAdaptorType.IrRx:
                case TAdaptorType.I2SRx:
                case TAdaptorType.I2CSlave:
                case TAdaptorType.HdmiRx:
                    return TAdaptorDirection.Rx;
                // Hdmi, Usb, Uart, plain I2C and the other unpaired types give None.
                default:
                    return TAdaptorDirection.None;
            }
        }

        /// <summary>
        /// Both members of each Tx/Rx or master/slave pair map to one session type, so a type and
        /// its partner always share a session. Hdmi, HdmiRx and LogHdmi also all map to Hdmi, and
        /// plain I2C maps to I2C.
        /// </summary>
        public static SessionType GetSessionType(this TAdaptorType type)
        {
            switch (type)
            {
                case TAdaptorType.Hdmi:
                case TAdaptorType.HdmiRx:
                case TAdaptorType.LogHdmi: return SessionType.Hdmi;
                case TAdaptorType.Hdcctv: return SessionType.Hdcctv;
                case TAdaptorType.Usb: return SessionType.Usb;
                case TAdaptorType.Usb3: return SessionType.Usb3;
                case TAdaptorType.SPdifTx:
                case TAdaptorType.SPdifRx: return SessionType.SPdif;
                case TAdaptorType.IrTx:
                case TAdaptorType.IrRx: return SessionType.Ir;
                case TAdaptorType.Uart: return SessionType.Uart;
                case TAdaptorType.I2STx:
                case TAdaptorType.I2SRx: return SessionType.I2S;
                case TAdaptorType.I2C:
                case TAdaptorType.I2CMaster:
                case TAdaptorType.I2CSlave: return SessionType.I2C;
                case TAdaptorType.Lvds: return SessionType.Lvds;
                case TAdaptorType.Msio: return SessionType.Msio;
                case TAdaptorType.DigIf: return SessionType.DigIf;
                case TAdaptorType.Ethernet: return SessionType.Ethernet;
                case TAdaptorType.BIST: return SessionType.BIST;
                case TAdaptorType.PCIe: return SessionType.PCIe;
                case TAdaptorType.FrameSync: return SessionType.FrameSync;
                // Members with no case, such as LogControl, give None.
                default: return SessionType.None;
            }
        }
    }
}
