/*
 * I2C helpers that create an AcmpApi for each call. The hex-string overloads convert with
 * StringExtensions.HexToBytes.
 */
using Privito.Common;
using Privito.Communication;
using Privito.Communication.Acmp;

namespace Privito.Helpers {
  public static class I2c {
    public static string[] GetPortNames(byte[] addresses) {
      // Ports are found for the given device addresses, such as the discovery defaults 0x28 and
      // 0x29.
      return InterfaceFactory.Instance.GetI2cNames(addresses);
    }

    public static void WriteData(string port, byte address, string data) {
      WriteData(port, address, StringExtensions.HexToBytes(data));
    }

    public static void WriteData(string port, byte address, byte[] data) {
      AcmpApi acmp = AcmpApi.Create(port);
      acmp.WriteI2cData(address, data);
    }

    public static byte[] WriteReadData(string port, byte address, string data, int size) {
      return WriteReadData(port, address, StringExtensions.HexToBytes(data), size);
    }

    public static byte[] WriteReadData(string port, byte address, byte[] data, int size) {
      AcmpApi acmp = AcmpApi.Create(port);
      // Sends data to the device at address and returns the size bytes that WriteReadI2cData
      // yields.
      return acmp.WriteReadI2cData(address, data, size);
    }
  }
}
