using System.Collections.Generic;
using Privito.Communication;
using Privito.DeviceTree;
using Privito.Discovering;

namespace ValUE.Business
{
    /// <summary>
    /// Supplies simulated devices for demo ports. It provides an interface factory and a check for
    /// whether a port is a demo port. For each port it also provides the network, topology, device
    /// tree and named actions that can be executed.
    /// </summary>
    public interface IDemoProvider
    {
        IInterfaceFactory GetDemoInterfaceFactory();
        bool IsDemoPort(string port);
        NetworkInfo DetectNetwork(string port);
        IAPhyAppTopology GetAPhyAppTopology(string port);
        IDeviceTree GetDeviceTree(string port);
        IEnumerable<string> GetActions(string port);
        void ExecuteAction(string port, string action);
    }
}
