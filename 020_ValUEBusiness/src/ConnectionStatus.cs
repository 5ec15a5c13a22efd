/*
 * Connection states a chip can report, from disconnected to several connected modes.
 */
namespace ValUE.Business
{
    public enum ConnectionStatus
    {
        ConnectedNotRunning,
        Disconnected,
        ConnectedAndRunning,
        ConnectedAndWaitState,
        ConnectedAndRunningFromRAM,
        ConnectedAndWaitForHost,
    }
}
