using System;
using Privito.Communication;

namespace Privito.Helpers;

/// <summary>Provides access to UART interface operations.</summary>
public static class Uart
{
  ///<summary>Gets COM names available on this computer.</summary>
  ///
  ///<exception cref="System.Exception">Exceptions thrown by <see cref="System.IO.Ports.SerialPort.GetPortNames()" />.</exception>
  public static string[] GetPortNames() => InterfaceFactory.Instance.GetUartNames();

  ///<summary>Closes UART port.</summary>
  ///
  ///<param name="port">Port name.</param>
  public static void ClosePort(string port)
  {
    // The name is checked first, so this method never closes a non-UART interface through the
    // shared factory.
    if (!UartPortName.TryCreate(port, out _))
      throw new ArgumentException($"UART port name expected.");

    InterfaceFactory.Instance.CloseInterface(port);
  }
}
