/*
 * Runs a command on a port through Hif1Api; the hex-string overload converts to bytes first.
 */
using Privito.Common;
using Privito.Communication;
using Privito.Communication.Hif1;

namespace Privito.Helpers {
  public static class Hif1 {
    public static byte[] Run(string port, string command, byte size) {
      return Run(port, HexString.ToBytes(command), size);
    }

    public static byte[] Run(string port, byte[] command, byte size) {
      return Hif1Api.Create(port).RunCommand(command, size);
    }
  }
}
