/*
 * Represents one communication port and the chips reached through it. It is built in one of three
 * ways: from a port name, where the interface is fetched lazily from InterfaceFactory; from
 * another IPortConnection, a proxy mode in which name, type, protocol, server flag and interface
 * are read from that owner; or from an open interface with a known protocol and chip list.
 * Discover runs a PortDiscoverer with this object as both port and log sink, then replaces
 * Protocol and Chips, while log calls are written to a named logger and collected in
 * DiscoveryLogs. The remaining methods pass this object to PortConnectionOperations or to ACMP and
 * HIF API objects created on each call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Privito.Common;
using Privito.Common.Logging;
using Privito.Communication;
using Privito.Discovering;
using Privito.Discovering.APhy;
using Privito.Discovering.Hif;
using Privito.Leaves;
using Privito.Regs;

namespace Privito.Helpers
{
    public class PortConnection : IPortConnection, IDiscoveryLog
    {
        /// <summary>
        /// Non-null only after the proxy constructor, and then every public property reads through
        /// it instead of the fields below.
        /// </summary>
        private IPortConnection _owner;
        private PortName _name;
        /// <summary>
        /// Cache for the interface; set by the interface constructor or on first use of the
        /// Interface property.
        /// </summary>
        private IInterface _interface;
        private InterfaceType _type;
        private ProtocolType _protocol;
        private bool _isServer;

        private bool IsProxyMode => _owner != null;

        /// <summary>
        /// In proxy mode the owner's current interface name is returned instead of the stored
        /// _name.
        /// </summary>
        public string Name => IsProxyMode ? _owner.Interface.Name : (string)_name;

        private IInterface Interface
        {
            get
            {
                if (IsProxyMode)
                {
                    return _owner.Interface;
                }
                else
                {
                    // First access asks InterfaceFactory.Instance for the interface by name and
                    // stores it, so later calls reuse the same object.
                    return _interface ?? (_interface = InterfaceFactory.Instance.GetInterface(_name));
                }
            }
        }

        public InterfaceType Type => IsProxyMode ? _owner.Interface.Type : _type;

        public ProtocolType Protocol => IsProxyMode ? _owner.Protocol : _protocol;

        /// <summary>
        /// In proxy mode this comes from the owner's interface definition, not from the owner's own
        /// IsServer.
        /// </summary>
        public bool IsServer => IsProxyMode ? _owner.Interface.Definition.IsServer : _isServer;

        /// <summary>
        /// Replaced as a whole by Discover and AddChip rather than changed in place, so a reference
        /// taken earlier keeps the old chip set.
        /// </summary>
        public ChipConnectionCollection Chips { get; private set; } = new ChipConnectionCollection((IEnumerable<ChipConnection>)null);

        /// <summary>
        /// Emptied at the start of each Discover; log calls made at other times also accumulate
        /// here.
        /// </summary>
        private List<LogEvent> _discoveryLogs = new List<LogEvent>();
        public IEnumerable<LogEvent> DiscoveryLogs => _discoveryLogs;

        /// <summary>
        /// Only name, type and server flag are set; _protocol keeps its default value until
        /// Discover runs.
        /// </summary>
        public PortConnection(string name)
        {
            _name = PortName.Create(name);
            _type = _name.Interface;
            _isServer = _name.IsServer;
        }

        /// <summary>
        /// Reads owner.Interface immediately to build _name, so the owner must already be able to
        /// supply an interface.
        /// </summary>
        public PortConnection(IPortConnection owner)
        {
            _owner = owner ?? throw new ArgumentNullException(nameof(owner));
            _name = PortName.Create(_owner.Interface.Name);
        }

        /// <summary>
        /// The interface's Definition becomes _name, and each given chip is wrapped in a
        /// ChipConnection that refers back to this port.
        /// </summary>
        public PortConnection(IInterface @interface, ProtocolType protocol, IEnumerable<IChip> chips)
        {
            _name = @interface.Definition;
            _interface = @interface;
            _type = _name.Interface;
            _protocol = protocol;
            _isServer = _name.IsServer;

            Chips = new ChipConnectionCollection(chips.Select(x => new ChipConnection(this, x)));
        }

        public void Discover()
        {
            // Clearing comes before the proxy check, so a rejected call still empties the previous
            // log.
            _discoveryLogs.Clear();

            if (IsProxyMode)
            {
                throw new InvalidOperationException($"Can not run {nameof(Discover)} in Proxy mode.");
            }

            PortDiscoverer discoverer;

            // ACPHY ports get a discoverer backed by an APhyDeviceTree; every other interface type
            // uses the plain PortDiscoverer.
            if (_name.Interface == InterfaceType.ACPHY)
            {
                var deviceTree = new APhyDeviceTree(new APhySettingsDeviceTree(), false);
                discoverer = new PortDiscoverer(this, deviceTree);
            }
            else
            {
                discoverer = new PortDiscoverer(this);
            }

            // Passing this as the second argument routes the discoverer's Error, Warn and Info
            // calls into the IDiscoveryLog methods below.
            var result = discoverer.Discover(null, this);
            // A null result leaves the port with ProtocolType.None and an empty chip collection.
            _protocol = result?.Protocol ?? ProtocolType.None;
            Chips = result != null
                ? new ChipConnectionCollection(result.Units.SelectMany(x => x.Chips).Select(x => new ChipConnection(this, x)))
                : new ChipConnectionCollection();
        }

        /// <summary>
        /// Only ACPHY ports are supported; for example AddChip(0x10) builds
        /// AcmpNetworkAddress(0x10, 0x10), appends it to a new collection and returns it, with no
        /// check for an existing chip at that address.
        /// </summary>
        public ChipConnection AddChip(byte address)
        {
            if (_name.Interface == InterfaceType.ACPHY)
            {
                var chip = new ChipInfo { Address = new AcmpNetworkAddress(address, address) };
                var chipConnection = new ChipConnection(this, chip);
                Chips = new ChipConnectionCollection(Chips.Concat(new[] { chipConnection }));
                return chipConnection;
            }

            // Every other interface type ends here with a plain Exception.
            throw new Exception($"Interface type {_name.Interface} is not supported.");
        }

        public void Close()
        {
            // Goes through the Interface property, so in proxy mode the owner's interface is
            // closed, and an interface not yet fetched is fetched first.
            Interface.Close();
        }

        #region ToJsonString

        public string ToJsonString()
        {
            return ToJObject().ToString();
        }

        /// <summary>
        /// Only name, upper-cased type and server flag are written; protocol and chips are left
        /// out.
        /// </summary>
        internal object ToJObject()
        {
            return Newtonsoft.Json.Linq.JObject.FromObject(new
            {
                name = Name,
                type = Type.ToString().ToUpper(),
                isServer = IsServer
            });
        }

        #endregion

        #region IPortConnection

        IInterface IPortConnection.Interface => Interface;

        ProtocolType IPortConnection.Protocol => Protocol;

        /// <summary>
        /// Calls TransportHub.GetOrCreate with the current interface each time the property is
        /// read.
        /// </summary>
        Communication.TransportHub IPortConnection.Transports
            => Communication.TransportHub.GetOrCreate(Interface);

        #endregion

        #region IDiscoveryLog

        /// <summary>
        /// Each log method writes to the logger named after Name and forwards the caller
        /// attributes, so the entry shows the discoverer's call site; it then records a LogEvent
        /// with the level as text.
        /// </summary>
        public void Error(DiscoveryLogMessage message,
            [System.Runtime.CompilerServices.CallerMemberName] string memberName = null,
            [System.Runtime.CompilerServices.CallerFilePath] string filePath = null,
            [System.Runtime.CompilerServices.CallerLineNumber] int lineNumber = 0)
        {
            Log.Get(Name).Error(message, memberName: memberName, filePath: filePath, lineNumber: lineNumber);
            // Exception slot is null for the overloads that take no exception.
            _discoveryLogs.Add(new LogEvent("Error", (string)message, null));
        }

        public void Error(DiscoveryLogMessage message, Exception ex,
            [System.Runtime.CompilerServices.CallerMemberName] string memberName = null,
            [System.Runtime.CompilerServices.CallerFilePath] string filePath = null,
            [System.Runtime.CompilerServices.CallerLineNumber] int lineNumber = 0)
        {
            Log.Get(Name).Error(message, ex, memberName: memberName, filePath: filePath, lineNumber: lineNumber);
            _discoveryLogs.Add(new LogEvent("Error", (string)message, ex));
        }

        public void Warn(DiscoveryLogMessage message,
            [System.Runtime.CompilerServices.CallerMemberName] string memberName = null,
            [System.Runtime.CompilerServices.CallerFilePath] string filePath = null,
            [System.Runtime.CompilerServices.CallerLineNumber] int lineNumber = 0)
        {
            Log.Get(Name).Warn(message, memberName: memberName, filePath: filePath, lineNumber: lineNumber);
            _discoveryLogs.Add(new LogEvent("Warn", (string)message, null));
        }

        public void Warn(DiscoveryLogMessage message, Exception ex,
            [System.Runtime.CompilerServices.CallerMemberName] string memberName = null,
            [System.Runtime.CompilerServices.CallerFilePath] string filePath = null,
            [System.Runtime.CompilerServices.CallerLineNumber] int lineNumber = 0)
        {
            Log.Get(Name).Warn(message, ex, memberName: memberName, filePath: filePath, lineNumber: lineNumber);
            _discoveryLogs.Add(new LogEvent("Warn", (string)message, ex));
        }

        public void Info(DiscoveryLogMessage message,
            [System.Runtime.CompilerServices.CallerMemberName] string memberName = null,
            [System.Runtime.CompilerServices.CallerFilePath] string filePath = null,
            [System.Runtime.CompilerServices.CallerLineNumber] int lineNumber = 0)
        {
            Log.Get(Name).Info(message, memberName: memberName, filePath: filePath, lineNumber: lineNumber);
            _discoveryLogs.Add(new LogEvent("Info", (string)message, null));
        }

        public void Info(DiscoveryLogMessage message, Exception ex,
            [System.Runtime.CompilerServices.CallerMemberName] string memberName = null,
            [System.Runtime.CompilerServices.CallerFilePath] string filePath = null,
            [System.Runtime.CompilerServices.CallerLineNumber] int lineNumber = 0)
        {
            Log.Get(Name).Info(message, ex, memberName: memberName, filePath: filePath, lineNumber: lineNumber);
            _discoveryLogs.Add(new LogEvent("Info", (string)message, ex));
        }

        #endregion

        #region Wrapper Methods

        /// <summary>
        /// Wrappers from here on hold no logic of their own; the shared code receives this port and
        /// reaches the interface and protocol through it.
        /// </summary>
        public bool SupportsDbg() => PortConnectionOperations.SupportsDbg(this);

        public uint DbgRead(uint reg) => PortConnectionOperations.DbgRead(this, reg);
        public uint DbgRead(string reg, IRegDatabase database) => PortConnectionOperations.DbgRead(this, reg, database);
        public uint DbgRead(RegDefinition reg) => PortConnectionOperations.DbgRead(this, reg);
        public void DbgRead(Reg reg) => PortConnectionOperations.DbgRead(this, reg);
        public byte[] DbgReadData(uint reg, uint length) => PortConnectionOperations.DbgReadData(this, reg, length);

        public void DbgWrite(uint reg, uint value) => PortConnectionOperations.DbgWrite(this, reg, value);
        public void DbgWrite(string reg, uint value, IRegDatabase database) => PortConnectionOperations.DbgWrite(this, reg, value, database);
        public void DbgWrite(RegDefinition reg, uint value) => PortConnectionOperations.DbgWrite(this, reg, value);
        public void DbgWrite(Reg reg) => PortConnectionOperations.DbgWrite(this, reg);
        /// <summary>
        /// Hex text is turned into bytes with HexString.ToBytes and an empty separator argument
        /// before the byte-array path is used.
        /// </summary>
        public void DbgWriteData(uint reg, string data) => PortConnectionOperations.DbgWriteData(this, reg, HexString.ToBytes(data, ""));
        public void DbgWriteData(uint reg, byte[] data) => PortConnectionOperations.DbgWriteData(this, reg, data);

        /// <summary>
        /// Answered from Protocol alone, so for a port built from a name it reflects the default
        /// protocol value until Discover has run.
        /// </summary>
        public bool SupportsHif1() => Protocol.SupportsHif1();

        public byte[] Hif1Run(string command, byte size) => PortConnectionOperations.Hif1Run(this, command, size);
        public byte[] Hif1Run(byte[] command, byte size) => PortConnectionOperations.Hif1Run(this, command, size);

        public void I2cWriteData(byte address, string data) => I2cWriteData(address, data.HexToBytes());
        /// <summary>
        /// A new ACMP API object is created for each I2C call.
        /// </summary>
        public void I2cWriteData(byte address, byte[] data) => this.CreateAcmpApi().WriteI2cData(address, data);

        public byte[] I2cWriteReadData(byte address, string data, int size) => I2cWriteReadData(address, data.HexToBytes(), size);
        public byte[] I2cWriteReadData(byte address, byte[] data, int size) => this.CreateAcmpApi().WriteReadI2cData(address, data, size);

        public uint ReadReg(uint reg) => PortConnectionOperations.ReadReg(this, reg);
        /// <summary>
        /// Overloads taking an address string pass it through unchanged; the rest pass only the
        /// register.
        /// </summary>
        public uint ReadReg(string address, uint reg) => PortConnectionOperations.ReadReg(this, address, reg);
        public uint ReadReg(string reg, IRegDatabase database) => PortConnectionOperations.ReadReg(this, reg, database);
        public uint ReadReg(string address, string reg, IRegDatabase database) => PortConnectionOperations.ReadReg(this, address, reg, database);
        public uint ReadReg(RegDefinition reg) => PortConnectionOperations.ReadReg(this, reg);
        public uint ReadReg(string address, RegDefinition reg) => PortConnectionOperations.ReadReg(this, address, reg);
        public void ReadReg(Reg reg) => PortConnectionOperations.ReadReg(this, reg);
        public void ReadReg(string address, Reg reg) => PortConnectionOperations.ReadReg(this, address, reg);

        public void WriteReg(uint reg, uint value) => PortConnectionOperations.WriteReg(this, reg, value);
        public void WriteReg(string address, uint reg, uint value) => PortConnectionOperations.WriteReg(this, address, reg, value);
        public void WriteReg(string reg, uint value, IRegDatabase database) => PortConnectionOperations.WriteReg(this, reg, value, database);
        public void WriteReg(string address, string reg, uint value, IRegDatabase database) => PortConnectionOperations.WriteReg(this, address, reg, value, database);
        public void WriteReg(RegDefinition reg, uint value) => PortConnectionOperations.WriteReg(this, reg, value);
        public void WriteReg(string address, RegDefinition reg, uint value) => PortConnectionOperations.WriteReg(this, address, reg, value);
        public void WriteReg(Reg reg) => PortConnectionOperations.WriteReg(this, reg);
        public void WriteReg(string address, Reg reg) => PortConnectionOperations.WriteReg(this, address, reg);

        public bool SupportsVcp() => Protocol.SupportsVcp();

        /// <summary>
        /// The leaf text is parsed with LeafAddress.Parse and cast to uint, then handled by the
        /// numeric overload.
        /// </summary>
        public byte[] VcpGet(string address, string leaf, ushort size) => VcpGet(address, (uint)LeafAddress.Parse(leaf), size);
        /// <summary>
        /// The address string is parsed with VcpAddress.Parse on every call, and a new HIF API
        /// object carries the request.
        /// </summary>
        public byte[] VcpGet(string address, uint leaf, ushort size) => this.CreateHifApi().Get(Communication.Vcp.VcpAddress.Parse(address), leaf, size);

        public byte[] VcpGetP(string address, string leaf, ushort size, byte[] parameter) => VcpGetP(address, (uint)LeafAddress.Parse(leaf), size, parameter);
        /// <summary>
        /// Hex parameter text is converted with HexString.ToBytes, like the string form of
        /// DbgWriteData.
        /// </summary>
        public byte[] VcpGetP(string address, string leaf, ushort size, string parameter) => VcpGetP(address, (uint)LeafAddress.Parse(leaf), size, HexString.ToBytes(parameter, ""));
        public byte[] VcpGetP(string address, uint leaf, ushort size, byte[] parameter) => this.CreateHifApi().GetP(Communication.Vcp.VcpAddress.Parse(address), leaf, size, parameter);

        public byte[] VcpSet(string address, string leaf, byte[] data) => VcpSet(address, (uint)LeafAddress.Parse(leaf), data);
        public byte[] VcpSet(string address, string leaf, string data) => VcpSet(address, (uint)LeafAddress.Parse(leaf), HexString.ToBytes(data, ""));
        /// <summary>
        /// Returns the bytes that the HIF Set call gives back.
        /// </summary>
        public byte[] VcpSet(string address, uint leaf, byte[] data) => this.CreateHifApi().Set(Communication.Vcp.VcpAddress.Parse(address), leaf, data);

        #endregion
    }
}
