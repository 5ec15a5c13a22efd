/*
 * Interface for an app topology with a Load step and IsLoaded flag, a settable Va7044AppVersion, a
 * nullable Cluster, and lookups for running processes and a process's device id.
 */
using Privito.Abstractions;
using Privito.Communication;
using Privito.Communication.APhy;

namespace Privito.Discovering
{
    public interface IAPhyAppTopology
    {
        bool IsLoaded { get; }
        APhyAppVersion Va7044AppVersion { get; set; }
        byte? Cluster { get; }
        void Load();
        byte GetDeviceId(CyletraProcIdEnum process);
        CyletraProcIdEnum[] GetRunningProcesses();
    }
}
