/*
 * Converts InterfaceType values into display text and into the remote protocol used over that
 * interface; both methods throw ArgumentException for values they do not handle.
 */
using System;
using Privito.Communication;

namespace ValUE.Business
{
    public static class InterfaceTypeExtensions
    {
        public static string ToText(this InterfaceType @interface)
        {
            switch (@interface)
            {
                case InterfaceType.None: return "None";
                case InterfaceType.Uart: return "UART";
                case InterfaceType.I2c: return "I2C";
                case InterfaceType.Eth: return "Ethernet";
                case InterfaceType.Dte: return "Dte";
                case InterfaceType.APhy: return "A-PHY";
                case InterfaceType.Acmp: return "ACMP";
            }
            throw new ArgumentException("Unknown InterfaceType: " + @interface.ToString());
        }

        /// <summary>
        /// Only UART, I2C and Ethernet have a remote protocol; None, Dte, A-PHY, ACMP and any other
        /// value throw, so callers must check the interface first.
        /// </summary>
        public static ProtocolType GetRemoteProtocol(this InterfaceType @interface)
        {
            switch (@interface)
            {
                case InterfaceType.Uart: return ProtocolType.RemoteI2cUart;
                case InterfaceType.I2c: return ProtocolType.RemoteI2cI2c;
                case InterfaceType.Eth: return ProtocolType.RemoteI2cEth;
            }
            throw new ArgumentException("Invalid InterfaceType: " + @interface.ToString());
        }
    }
}
