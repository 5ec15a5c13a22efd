/*
 * Sends the get-RCLK-status host command and reads the returned status from its first data byte.
 */
using Privito.Communication.APhy;

namespace Privito.Discovering.APhyApp {
  public class RclkGetStatusCommand : APhyAppCommand {
    public RclkGetStatusCommand() : base(HostCmdEnum.CmdGetRclkStatus, 1) {
    }

    public RclkStatusEnum Status {
      get {
        CheckIsValid();
        // C# enum casts are unchecked, so a byte with no named member still comes through as that
        // number.
        return (RclkStatusEnum)Data[0];
      }
    }
  }
}
