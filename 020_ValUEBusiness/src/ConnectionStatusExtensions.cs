/*
 * Maps each ConnectionStatus value to a human-readable label for display; a value without a case,
 * such as an undefined integer cast to the enum, makes GetDisplayName throw ArgumentException
 * instead of returning a fallback.
 */
using System;
using System.Linq;
using Privito.Common;

namespace ValUE.Business
{
    public static class ConnectionStatusExtensions
    {
        public static string GetDisplayName(this ConnectionStatus status)
        {
            switch (status)
            {
                // ConnectedNotRunning is shown simply as "Connected", so the bare label means
                // connected but not running.
                case ConnectionStatus.ConnectedNotRunning:
                    return "Connected";
                case ConnectionStatus.Disconnected:
                    return "Disconnected";
                case ConnectionStatus.ConnectedAndRunning:
                    return "Connected And Running";
                case ConnectionStatus.ConnectedAndWaitState:
                    return "Connected And Wait State";
                case ConnectionStatus.ConnectedAndRunningFromRAM:
                    return "Connected And Running from RAM";
                case ConnectionStatus.ConnectedAndWaitForHost:
                    return "Connected And Wait For Host";
            }
            throw new ArgumentException("Unknown enum member: " + status.ToString());
        }
    }
}
