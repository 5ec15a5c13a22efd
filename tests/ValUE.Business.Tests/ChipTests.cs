using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Privito.Abstractions;
using Privito.Communication.Hif;
using Privito.Discovering.Hif;
using Privito.Images;
using Privito.Leaves;
using Tests.Shared;
using Tools.Scripting;
using ValUE.Business.Bist;
using ValUE.Business.CustomMonitoring;
using ValUE.Business.Graphs;
using ValUE.Business.Hif;
using ValUE.Business.Indications;
using ValUE.Business.Indications.Indicators;
using ValUE.Business.Mon;
using ValUE.Business.Programming;
using EventAggregator = Privito.Common.PubSubEvents.EventAggregator;

namespace ValUE.Business.Tests
{
    /// <summary>
    /// Jobs on the stand-in chip through ValUE's own classes.
    /// </summary>
    public class ChipTests : IClassFixture<StandInChip>
    {
        /// <summary>
        /// xUnit creates one StandInChip per test class, so every ChipTests case talks to the same
        /// simulator process and /dev/ttyUSB link.
        /// </summary>
        private readonly StandInChip _standIn;

        public ChipTests(StandInChip standIn) => _standIn = standIn;

        [Fact]
        public void LocalPortHostFindsTheChip()
        {
            // Discover throws InvalidOperationException if the port was not listed, and Single
            // fails unless exactly one chip is on the port's network.
            var chip = _standIn.Discover();

            Assert.Equal(ChipFamily.VS6320, chip.Family);
            Assert.True(chip.IsLocal);
            Assert.Equal(_standIn.PortName, chip.PortName);
        }

        [Fact]
        public void LeafIsWrittenAndReadBack()
        {
            var chip = _standIn.Discover();
            var api = new HifApi(chip.ActiveTransport);

            // The length is written through the chip's active transport and read back with a
            // second request, so 77 must survive the round trip.
            api.SetBistPacketLength(chip, 77);

            Assert.Equal(77, api.GetBistPacketLength(chip));
        }

        [Fact]
        public void IndicatorShowsTheLeafState()
        {
            var chip = _standIn.Discover();
            // Writes 1 to the Ethernet-enabled leaf before refreshing, so the indicator reads an
            // enabled state and reports Active.
            new HifApi(chip.ActiveTransport).Set(chip, new EthernetEnabledLeaf().Address, new byte[] { 1 });
            var context = new IndicatorsContext(chip);
            var indicator = new EthernetIndicator();

            indicator.Refresh(context);

            Assert.Null(indicator.Error);
            Assert.Equal(IndicatorStatus.Active, indicator.Value);
            // The indicator is listed for other families only.
            Assert.False(indicator.Supports(context));
        }

        [Fact]
        public void CustomMonitoringSessionCollectsAndLogsSamples()
        {
            var chip = _standIn.Discover();
            // LeafAddress.Parse turns the dotted form into the uint used both for the HIF write
            // and for the config's leaf attribute.
            uint leaf = LeafAddress.Parse("0.1.9.9");
            // Four bytes with 21 in the last one; the sample's value of 42 below shows they are
            // read as 21, which the formula x*2 doubles.
            new HifApi(chip.ActiveTransport).Set(chip, leaf, new byte[] { 0, 0, 0, 21 });
            var folder = Directory.CreateTempSubdirectory().FullName;
            var configPath = Path.Combine(folder, "monitor.xml");
            // The leaf is formatted as 0x followed by eight uppercase hex digits, matching the
            // uint written above.
            File.WriteAllText(configPath, $"<CustomMonitor><Scope name=\"Test\"><Target name=\"Value\" leaf=\"0x{leaf:X8}\" formula=\"x*2\"/></Scope></CustomMonitor>");
            var config = new CustomMonitorConfigManager().LoadConfig(configPath);
            var chipSession = new CustomMonitorAgentSession(chip);
            chipSession.AddTargets(config.Targets);
            // As a snapshot, the session is expected to end by itself, so Finished fires and
            // exactly one sample is collected.
            var session = new CustomMonitorSession { IsSnapshot = true, ScriptInfo = config.Script, ChipSessions = { chipSession }, LogFile = Path.Combine(folder, "log.csv") };
            var monitor = new CustomMonitor(new CSharpScriptCompiler());
            var samples = new List<CustomMonitorSample>();
            var finished = new ManualResetEventSlim();
            // Both handlers are attached before Configure and StartAsync, so no sample and no
            // Finished event can be raised before they are listening.
            monitor.SamplesReceived += x => samples.AddRange(x);
            monitor.Finished += finished.Set;

            monitor.Configure(session);
            monitor.StartAsync(session);

            Assert.True(finished.Wait(TimeSpan.FromSeconds(30)));
            Assert.Equal(42, Assert.Single(samples).Fields["Value"].Value);
            // Reading the CSV back must give one log with one series holding one point; the logged
            // value is the double 42.0.
            var logged = Assert.Single(Assert.Single(new CustomMonitorLogLoader().LoadLog(session.LogFile)).Series);
            Assert.Equal(("Value", 42.0), (logged.Name, Assert.Single(logged).Value));
        }

        [Fact]
        public void ProgrammerBurnsAnImageThatRunsAfterReset()
        {
            var chip = _standIn.Discover();
            // Loads the four-bank HEX that Vs6320Images writes to a fresh temp folder.
            var image = Image.Load(Vs6320Images.FourBankHex());
            var completed = new ManualResetEventSlim();
            Exception error = null;
            // The subscription is filtered to this chip and made before ExecuteAsync, so the
            // completion event cannot be missed; its Error is kept for the assertion.
            EventAggregator.Subscribe<ChipProgrammingCompletedEvent>(x => x.Chip == chip, x => { error = x.Error; completed.Set(); });

            // Erase, burn, verify and reset run in this order; the reset is immediate and does not
            // wait for the host.
            chip.Programmer.ExecuteAsync(new ProgrammingOperation[]
            {
                new EraseFullOperation(chip, ProgrammingConfig.Default),
                new BurnOperation(chip, image, ProgrammingConfig.Default),
                new VerifyOperation(chip, image, ProgrammingConfig.Default),
                new ResetOperation(chip, delayed: false, waitForHost: false),
            });

            Assert.True(completed.Wait(TimeSpan.FromMinutes(2)));
            Assert.Null(error);
            // A new discovery after the reset reads the burnt firmware, whose banks carry
            // Vs6320Images.Version (7.1.15).
            Assert.Equal(Vs6320Images.Version, _standIn.Discover().FirmwareVersion);
        }
    }

    /// <summary>
    /// Calculations and lookups behind the chip screens that need no chip.
    /// </summary>
    public class ChipDataTests
    {
        [Fact]
        public void BistCalculationsTakeTheCalculatorsModes()
        {
            var calculations = new BistCalculations();

            // 21 tokens (10 and an 11-token header) of 1 ns over (2 * 12 + 10 + 8) clocks of 8 ns.
            Assert.Equal(50.0, calculations.CalculateUtilization(PamMode.Pam3, PamMode.Pam3, 12, ClockFrequency.Clock_125_MHz, 10, SymbolRate.Msps1000));
            // With PAM2 as the first mode, both utilization and packet delay come out as 0.
            Assert.Equal(0, calculations.CalculateUtilization(PamMode.PAM2, PamMode.Pam3, 12, ClockFrequency.Clock_125_MHz, 10, SymbolRate.Msps1000));
            Assert.Equal(0, calculations.CalculatePacketDelay(PamMode.PAM2, PamMode.Pam3, ClockFrequency.Clock_125_MHz, SymbolRate.Msps1000, 10, 50));
        }

        [Fact]
        public void BistConversionAddsTheRemainderToken()
        {
            // 11 Pam3 tokens are 132 bits, 16.5 Pam4 tokens: 17, the 12-token header and one for
            // the partial token make 30, over (2 * 28 + 11 + 8) clocks of 8 ns.
            Assert.Equal(40.0, BistCalculator.CalculateUtilization(PamMode.Pam3, PamMode.Pam4, SymbolRate.Msps1000, ClockFrequency.Clock_125_MHz, 11, 28), 9);
        }

        [Fact]
        public void MapperLookupAppliesTheMask()
        {
            var reflector = new ParameterReflector();
            // The string gives the name State, a mask of 0x0F, two value mappings and an any
            // fallback.
            reflector.ParseDataString("State,mask:0x0F,0x1:On,0x2:Off,any:Unknown");

            // 0x31 masked with 0x0F is 0x1, which maps to On; without the mask 0x31 would fall to
            // Unknown.
            Assert.Equal("On", reflector.GetStringValue(0x31));
        }

        /// <summary>
        /// A minimal graph node: its outgoing connectors are the list filled by Connector, and it
        /// has no incoming ones.
        /// </summary>
        private class Node : GraphNode
        {
            public readonly List<IGraphConnector> Connectors = new List<IGraphConnector>();
            public override IEnumerable<IGraphConnector> ToConnectors => Connectors;
            public override IEnumerable<IGraphConnector> FromConnectors => Enumerable.Empty<IGraphConnector>();
        }

        /// <summary>
        /// A distinct subclass so the tests can check that GetNodesChain filters by node type.
        /// </summary>
        private class OtherNode : Node
        {
        }

        private static SingleExternalGraphConnector Connector(Node node)
        {
            // Each call makes a new connector on the node, so one node can hold several, as b does
            // below.
            var connector = new SingleExternalGraphConnector { Node = node };
            node.Connectors.Add(connector);
            return connector;
        }

        /// <summary>
        /// Both connectors point at the same GraphLine, so the link can be followed from either
        /// end.
        /// </summary>
        private static void Link(SingleExternalGraphConnector from, SingleExternalGraphConnector to) => from.Link = to.Link = new GraphLine(from, to);

        [Fact]
        public void NodesChainEndsInARing()
        {
            // a - b, then b - c - d - b.
            Node a = new Node(), b = new Node(), c = new Node(), d = new Node();
            var start = Connector(a);
            Link(start, Connector(b));
            Link(Connector(b), Connector(c));
            Link(Connector(c), Connector(d));
            Link(Connector(d), Connector(b));

            // The chain leaves out a, the start node, and stops when it comes back to b rather
            // than cycling.
            Assert.Equal(new[] { b, c, d }, GraphHelper.GetNodesChain<Node>(start));
        }

        [Fact]
        public void NodesChainStopsAtANodeOfAnotherType()
        {
            Node a = new OtherNode(), b = new Node(), c = new OtherNode();
            var start = Connector(a);
            Link(start, Connector(b));
            Link(Connector(b), Connector(c));

            // b, the first node reached, is a plain Node and not an OtherNode, so the chain is
            // empty even though c is an OtherNode.
            Assert.Empty(GraphHelper.GetNodesChain<OtherNode>(start));
        }

        [Fact]
        public void NoPathToAnUnlinkedConnector()
        {
            Node a = new Node(), b = new Node();
            var start = Connector(a);
            Link(start, Connector(b));

            // The target connector sits on a new node and has no link, so no path reaches it and
            // the result is empty.
            Assert.Empty(GraphHelper.FindShortestPathBetweenConnectors(start, Connector(new Node())));
        }

        [Fact]
        public void InterfaceStatusAndLvdsModeTextsNameEachValue()
        {
            Assert.Equal("Enabled", InterfaceStatus.Enabled.ToText());
            Assert.Equal("Disabled", InterfaceStatus.Disabled.ToText());
            // NotAvailable is shown as N/A; the other modes show their own names.
            Assert.Equal(new[] { "N/A", "Single", "Dual", "Twin" },
                new[] { LvdsPhyMode.NotAvailable, LvdsPhyMode.Single, LvdsPhyMode.Dual, LvdsPhyMode.Twin }.Select(x => x.ToText()));
        }
    }
}
