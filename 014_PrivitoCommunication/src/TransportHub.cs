/*
 * Keeps one TransportHub per interface in a static, locked registry and builds each protocol's
 * transport for that interface lazily, caching it for reuse. GetTransport wraps the raw transport
 * in a MeteredTransport that times every exchange into the hub's TransportMetrics. Layered
 * transports such as HIF1 over DBG or I2C take their lower layer from the raw cache, so one outer
 * exchange is counted once. CreateTransport tries server and share interfaces first, then the
 * local transport by protocol, and hands VCP protocols to CreateVcpTransport. Clear drops all hubs
 * and the RIF and APhyApp background transports.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Privito.Communication.Acmp;
using Privito.Communication.APhyApp;
using Privito.Communication.Dbg;
using Privito.Communication.Hif1;
using Privito.Communication.I2c;
using Privito.Communication.Rif;
using Privito.Communication.Serial;
using Privito.Communication.Server;
using Privito.Communication.Sharing;

namespace Privito.Communication
{
    /// <summary>
    /// One hub per interface. It builds each protocol's transport once, on first request, stacks
    /// the layered ones (HIF1 over DBG or I2C, VCP over its carrier) on the shared lower transport,
    /// and counts exchanges and their latency for every transport it hands out.
    /// </summary>
    public partial class TransportHub
    {
        /// <summary>
        /// Shared by all threads and only touched under its own lock; a hub stays here until Clear,
        /// keyed by the interface object's equality.
        /// </summary>
        private static readonly Dictionary<IInterface, TransportHub> _hubs = new Dictionary<IInterface, TransportHub>();

        /// <summary>
        /// Uncounted transports per protocol; these are also the lower layers that stacked
        /// transports wrap.
        /// </summary>
        private readonly Dictionary<ProtocolType, ITransport> _raw = new Dictionary<ProtocolType, ITransport>();
        /// <summary>
        /// The MeteredTransport wrappers handed to callers, one per protocol, each over the
        /// matching _raw entry.
        /// </summary>
        private readonly Dictionary<ProtocolType, ITransport> _metered = new Dictionary<ProtocolType, ITransport>();

        private TransportHub(IInterface @interface)
        {
            Interface = @interface;
        }

        public IInterface Interface { get; }

        /// <summary>
        /// Shared by every MeteredTransport this hub hands out, so it sums all protocols of the
        /// interface.
        /// </summary>
        public TransportMetrics Metrics { get; } = new TransportMetrics();

        public static TransportHub GetOrCreate(string port)
        {
            return GetOrCreate(PortName.Create(port));
        }

        public static TransportHub GetOrCreate(PortName port)
        {
            return GetOrCreate(InterfaceFactory.Instance.GetInterface(port));
        }

        public static TransportHub GetOrCreate(IInterface @interface)
        {
            if (@interface == null)
            {
                throw new ArgumentNullException(nameof(@interface));
            }

            lock (_hubs)
            {
                // Lookup and insert happen in one lock, so two threads asking for the same
                // interface get the same hub.
                if (!_hubs.TryGetValue(@interface, out var hub))
                {
                    hub = new TransportHub(@interface);
                    _hubs[@interface] = hub;
                }

                return hub;
            }
        }

        /// <summary>
        /// Forgets every hub and stops the background transports, so the next use starts afresh.
        /// </summary>
        public static void Clear()
        {
            // Hubs already returned to callers keep their cached transports; only later
            // GetOrCreate calls start from an empty hub.
            lock (_hubs)
            {
                _hubs.Clear();
            }

            RifTransport.Clear();
            APhyAppTransport.Clear();
        }

        public void ClearMetrics()
        {
            Metrics.Clear();
        }

        /// <summary>
        /// The transport that speaks the protocol on this interface, counted in Metrics.
        /// </summary>
        public ITransport GetTransport(ProtocolType protocol)
        {
            // _raw is locked inside this lock, and nothing here locks _metered while holding _raw.
            lock (_metered)
            {
                if (!_metered.TryGetValue(protocol, out var transport))
                {
                    transport = new MeteredTransport(GetRawTransport(protocol), Metrics);
                    _metered[protocol] = transport;
                }

                return transport;
            }
        }

        /// <summary>
        /// The VCP transport that fits the interface kind (RIF on UART, I2C, HID or Ethernet).
        /// </summary>
        public ITransport GetVcpTransport()
        {
            return GetTransport(GetVcpProtocol(Interface.Type));
        }

        /// <summary>
        /// The HIF1 transport that fits the interface kind: over DBG on UART, over I2C on I2C.
        /// </summary>
        public ITransport GetHif1Transport()
        {
            switch (Interface.Type)
            {
                case InterfaceType.Uart:
                    // On UART, HIF1 rides on the DBG transport; on I2C it rides directly on the
                    // I2C transport, matching the stacking in CreateTransport.
                    return GetTransport(ProtocolType.Hif1OverDbg);
                case InterfaceType.I2c:
                    return GetTransport(ProtocolType.Hif1OverI2c);
                default:
                    throw new NotSupportedException($"HIF1 is not available on {Interface.Type} port '{Interface.Name}'.");
            }
        }

        public DbgApi CreateDbgApi()
        {
            return new DbgApi(GetTransport(ProtocolType.Dbg));
        }

        public AcmpApi CreateAcmpApi()
        {
            return new AcmpApi(GetTransport(ProtocolType.Acmp));
        }

        public APhyAppApi CreateAPhyApi()
        {
            return new APhyAppApi(GetTransport(ProtocolType.APhyApp));
        }

        public static ProtocolType GetVcpProtocol(InterfaceType type)
        {
            // A None result from ServerUtils.ParseProtocol means there is no VCP protocol for this
            // interface type, and it is turned into NotSupportedException.
            var protocol = ServerUtils.ParseProtocol(type, ServerUtils.VCP);
            if (protocol == ProtocolType.None)
            {
                throw new NotSupportedException($"VCP is not available on {type} ports.");
            }

            return protocol;
        }

        private ITransport GetRawTransport(ProtocolType protocol)
        {
            lock (_raw)
            {
                if (!_raw.TryGetValue(protocol, out var transport))
                {
                    // CreateTransport can call back into GetRawTransport for a lower layer (DBG
                    // under HIF1 or VCP, I2C under HIF1) while this lock is held. This works
                    // because C# locks are re-entrant on the same thread, and the lower layer
                    // lands in the cache too.
                    transport = CreateTransport(protocol);
                    _raw[protocol] = transport;
                }

                return transport;
            }
        }

        private ITransport CreateTransport(ProtocolType protocol)
        {
            // Server and share interfaces bypass the local switch: every protocol goes to
            // ServerTransport or ShareTransport, and on a server, HIF1-capable protocols get a
            // local Hif1Transport over the server one.
            if (Interface.Definition.IsServer)
            {
                var server = new ServerTransport(Interface, protocol);
                return protocol.SupportsHif1() ? new Hif1Transport(server, Interface) : server;
            }

            if (Interface.Definition.IsShare)
            {
                return new ShareTransport(Interface, protocol);
            }

            switch (protocol)
            {
                case ProtocolType.Uart:
                    return new UartTransport(Interface);
                case ProtocolType.I2c:
                    return new I2cTransport(Interface);
                case ProtocolType.Dbg:
                    return new DbgTransport(Interface);
                case ProtocolType.Rif:
                    // RIF and APhyApp come from their own GetOrCreate registries rather than a new
                    // object, and those registries are emptied by Clear.
                    return RifTransport.GetOrCreate(Interface);
                case ProtocolType.Hif1OverDbg:
                    return new Hif1Transport(GetRawTransport(ProtocolType.Dbg), Interface);
                case ProtocolType.Hif1OverI2c:
                    return new Hif1Transport(GetRawTransport(ProtocolType.I2c), Interface);
                case ProtocolType.Acmp:
                    // An ACMP terminal interface needs its own ACMP transport; every other
                    // interface uses AcmpTransport.
                    return Interface is AcmpOverTerminalAPhyHostInterface
                        ? new AcmpOverTerminalAPhyHostTransport(Interface)
                        : new AcmpTransport(Interface);
                case ProtocolType.APhyApp:
                    return APhyAppTransport.GetOrCreate(Interface);
                default:
                    // Any VCP protocol not matched above is built by CreateVcpTransport in the VCP
                    // part of the hub.
                    if (protocol.SupportsVcp())
                    {
                        return CreateVcpTransport(protocol);
                    }

                    throw new NotSupportedException($"Protocol {protocol} is not available on port '{Interface.Name}'.");
            }
        }

        /// <summary>
        /// Passes every exchange to the inner transport and records its duration.
        /// </summary>
        private class MeteredTransport : ITransport
        {
            private readonly ITransport _inner;
            private readonly TransportMetrics _metrics;

            public MeteredTransport(ITransport inner, TransportMetrics metrics)
            {
                _inner = inner;
                _metrics = metrics;
            }

            public ProtocolType Protocol => _inner.Protocol;

            public string PortName => _inner.PortName;

            public PortName PortDefinition => _inner.PortDefinition;

            public byte[] Exchange(byte[] request, TransportContext context)
            {
                // The finally records the elapsed time even when the inner exchange throws, so
                // timeouts and failures count as exchanges with their waiting time.
                var watch = Stopwatch.StartNew();
                try
                {
                    return _inner.Exchange(request, context);
                }
                finally
                {
                    _metrics.Add((int)watch.ElapsedMilliseconds);
                }
            }
        }
    }

    /// <summary>
    /// Exchange count and latency (ms) of the transports of one hub since the last Clear.
    /// </summary>
    public class TransportMetrics
    {
        private long _totalLatency;

        public long ExchangesCount { get; private set; }

        /// <summary>
        /// Integer average rounded down: a total of 25 ms over 4 exchanges gives 6; zero exchanges
        /// gives 0 rather than dividing by zero.
        /// </summary>
        public int ExchangeLatency => ExchangesCount == 0 ? 0 : (int)(_totalLatency / ExchangesCount);

        public int ExchangeLatencyMin { get; private set; }

        public int ExchangeLatencyMax { get; private set; }

        internal void Add(int latency)
        {
            // Locking the instance keeps count, total, min and max consistent when exchanges on
            // several transports of the hub finish at once.
            lock (this)
            {
                // The minimum starts at 0, so the first sample must replace it outright; for
                // example, samples 12 then 8 give a min of 12 then 8 and a max of 12 then 12.
                ExchangeLatencyMin = ExchangesCount == 0 ? latency : Math.Min(ExchangeLatencyMin, latency);
                ExchangeLatencyMax = Math.Max(ExchangeLatencyMax, latency);
                ExchangesCount++;
                _totalLatency += latency;
            }
        }

        public void Clear()
        {
            lock (this)
            {
                ExchangesCount = 0;
                _totalLatency = 0;
                ExchangeLatencyMin = 0;
                ExchangeLatencyMax = 0;
            }
        }
    }
}
