/*
 * Lists HID port names and closes HID ports through the InterfaceFactory singleton.
 */
using System;
using Privito.Communication;
using Privito.Communication.Acmp;

namespace Privito.Helpers {
  public static class Hid {
    public static string[] GetPortNames() {
      return InterfaceFactory.Instance.GetHidNames(true);
    }

    public static void ClosePort(string port) {
      // Only checks the name's form; the parsed name is discarded and the original string is
      // closed.
      if(!HidPortName.TryCreate(port, out HidPortName name)) throw new ArgumentException("HID port name expected.");
      InterfaceFactory.Instance.CloseInterface(port);
    }
  }
}
