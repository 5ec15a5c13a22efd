/*
 * Tests discovery-layer parsing with in-memory fakes instead of a device. AppTransport records
 * each aPhy app request with its context and answers from a queue of replies. LeafPort answers
 * each HIF request inside a VCP frame from a dictionary of leaf values. The tests cover a
 * variable-length aPhy diagnostic-counter reply, typed register fields per chip family, MAC chain
 * and fixed bank-list leaves, I2C bus choice from a device tree, and a chain whose units share an
 * address. Each test builds its own fakes, so no replies or leaves carry over between tests.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Privito.Abstractions;
using Privito.Common.Bytes;
using Privito.Communication;
using Privito.Communication.APhy;
using Privito.Communication.APhyApp;
using Privito.Communication.Hif;
using Privito.Communication.Vcp;
using Privito.DeviceTree.Dts;
using Privito.Discovering;
using Privito.Discovering.APhy;
using Privito.Discovering.APhyApp;
using Privito.Discovering.Hif;
using Privito.Discovering.Regs;

namespace Privito.Discovering.Tests;

public class DiscoveringTests
{
    /// <summary>
    /// Plays the aPhy app: records each request and its context, answers with the next reply.
    /// </summary>
    private class AppTransport : ITransport
    {
        /// <summary>
        /// Each Exchange takes one reply in FIFO order. Dequeue on an empty queue throws, so a test
        /// must enqueue a reply before each call.
        /// </summary>
        public Queue<byte[]> Replies { get; } = new Queue<byte[]>();
        public List<(byte[] Request, TransportContext Context)> Requests { get; } = new();

        public ProtocolType Protocol => ProtocolType.APhyApp;
        public string PortName => PortDefinition.ToString();
        public PortName PortDefinition { get; } = new APhyAppSingleSocketPortName(CyletraProcIdEnum.PROC_VA7031_0, null, 50002);

        public byte[] Exchange(byte[] request, TransportContext context)
        {
            // The request is recorded before the dequeue, so it is kept even when no reply is
            // queued and the call throws.
            Requests.Add((request, context));
            return Replies.Dequeue();
        }
    }

    /// <summary>
    /// Plays a chip on a HID port: answers each HIF request of a VCP frame from its leaf values.
    /// </summary>
    private class LeafPort : IInterface, IPortConnection
    {
        /// <summary>
        /// Send fills this queue and Receive empties it, so each Send must come before its Receive.
        /// </summary>
        private readonly Queue<byte[]> _replies = new Queue<byte[]>();

        /// <summary>
        /// Leaf values keyed by leaf address. A non-Set request for an address missing here throws
        /// KeyNotFoundException inside Send.
        /// </summary>
        public Dictionary<uint, byte[]> Leaves { get; } = new();

        public PortName Definition { get; } = new HidPortName("HID:leaves");
        public InterfaceType Type => InterfaceType.Hid;
        public string Name => Definition.ToString();
        public string Alias => Name;
        public IInterface Interface => this;
        public ProtocolType Protocol => ProtocolType.VcpOverHid;
        /// <summary>
        /// Resolved through the shared TransportHub, keyed by this instance.
        /// </summary>
        public TransportHub Transports => TransportHub.GetOrCreate(this);

        public void Send(byte[] buffer, TransportContext context)
        {
            var frame = new VcpFrame(buffer);
            // Every TLV becomes a reply with the same command, address and size, and every reply
            // returns CommandReady. A Set gets no data; any other command gets the stored leaf,
            // padded with zeros or cut to LeafSize. For example, a 4-byte leaf read with size 6
            // yields its 4 bytes and then 2 zeros.
            var replies = frame.Tlvs.Select(x => new HifPacket(x.Bytes)).Select(x => HifPacket.Create(x.CommandType, x.LeafAddress, x.LeafSize,
                x.CommandType == HifCommandType.Set ? null : Leaves[x.LeafAddress].Concat(new byte[x.LeafSize]).Take(x.LeafSize).ToArray(), HifReturnCode.CommandReady));
            // The reply frame reuses the request header and carries one reply per request TLV, in
            // request order.
            _replies.Enqueue(new VcpFrame(frame.Header, replies.ToArray()).Bytes);
        }

        /// <summary>
        /// Throws if Receive runs without a preceding Send.
        /// </summary>
        public byte[] Receive(TransportContext context) => _replies.Dequeue();

        public void Close() { }
    }

    /// <summary>
    /// Gives count consecutive uint values starting at first, each converted by ByteConverter.
    /// Words(1, 12) is the 48 bytes of 1 through 12.
    /// </summary>
    private static byte[] Words(int first, int count) =>
        Enumerable.Range(first, count).SelectMany(x => ByteConverter.GetBytes((uint)x)).ToArray();

    [Fact]
    public void APhyAppCommandBuildsItsPayloadAndParsesItsReply()
    {
        var transport = new AppTransport();
        var api = new APhyAppApi(transport);
        var chip = new ChipInfo { Address = APhyNetworkAddress.VA7031_0, Family = ChipFamily.Va7031 };

        // The base reply: 12 counters; the three newer ones stay 0.
        transport.Replies.Enqueue(Words(1, 12));
        var counters = api.APhyReadRtsDiagCounters(chip, APhyPortEnum.APHY_PORT_2);

        // Exactly one request is recorded. Its only byte is the port number 2, and its context
        // carries the command, the process and the chip's device.
        var (request, context) = transport.Requests.Single();
        Assert.Equal(new byte[] { 2 }, request);
        Assert.Equal((ushort)HostCmdEnum.HOST_APHY_READ_RTS_DIAG_CNTRS, context.Options.APhy.Command);
        Assert.Equal(CyletraProcIdEnum.PROC_VA7031_0, context.Options.APhy.App.Value.Process);
        Assert.Equal(APhyNetworkAddress.VA7031_0.Device, context.Options.APhy.Device);
        // Counters follow reply order: word 1 is good_delivered, word 6 good_rst_received and word
        // 12 rts_pid_requested.
        Assert.Equal(1u, counters.good_delivered);
        Assert.Equal(6u, counters.good_rst_received);
        Assert.Equal(12u, counters.rts_pid_requested);
        Assert.Equal(0u, counters.not_delivered);

        // The long reply also carries the three newer counters.
        transport.Replies.Enqueue(Words(1, 15));
        counters = api.APhyReadRtsDiagCounters(chip, APhyPortEnum.APHY_PORT_2);
        // not_delivered is word 13 and miss_original_received is word 15.
        Assert.Equal(13u, counters.not_delivered);
        Assert.Equal(15u, counters.miss_original_received);

        // A reply longer than the command's size is refused.
        transport.Replies.Enqueue(Words(1, 16));
        // Assert.Throws matches the exact type, so the refusal must be a plain Exception and not a
        // subclass.
        Assert.Throws<Exception>(() => api.APhyReadRtsDiagCounters(chip, APhyPortEnum.APHY_PORT_2));
    }

    [Fact]
    public void TypedRegisterFieldsAreReadFromItsValue()
    {
        // One definition per port: the case picks the address.
        var port = RegDefs.CreateReg<PortConfigReg>(new ChipInfo { Family = ChipFamily.Va7031 }, 2);
        port.Value = 0x00004200;
        // 40964 is 0xA004, the address this definition gives for port 2.
        Assert.Equal(40964u, port.Address);
        Assert.Equal(2u, port.ConGearSelect);
        Assert.Equal(1u, port.ConGl3P2Opt);

        // Gen2 has a ProductCode field in bits 0..7; other families OR bytes 1 and 2.
        var gen2 = RegDefs.CreateReg<EfuseReg>(ChipFamily.Gen2);
        gen2.Value = 0x00000312;
        Assert.Equal(0x80001000u, gen2.Address);
        Assert.Equal((byte)0x12, gen2.ProductCode);
        // Bits 0..7 give ProductCode 0x12, and the next byte gives Revision 3.
        Assert.Equal((byte)0x03, gen2.Revision);
        Assert.Equal(ProductCodes.ParseChip(0x12), gen2.ChipType);

        var other = RegDefs.CreateReg<EfuseReg>(ChipFamily.Va7031);
        other.Value = 0x00100200;
        Assert.Equal(0x83000330u, other.Address);
        // Byte 1 is 0x02 and byte 2 is 0x10. Their OR, 0x12, gives the same chip type as the Gen2
        // case.
        Assert.Equal(ProductCodes.ParseChip(0x12), other.ChipType);

        // The two-bit EEPROM size field sits in bits 6..7; 1 means 64 KB.
        var configBus = RegDefs.CreateReg<ConfigBusReg>(null);
        configBus.Value = 0x40;
        Assert.Equal(64u * 1024, configBus.EpromSize);
    }

    [Fact]
    public void MacChainDevicesAreReadAfterTheVersionByte()
    {
        // Version 2: a count, then per device 6 MAC bytes and a 2-byte subsystem ID.
        var leaf = new MacChainLeaf { Data = new byte[] { 2, 1, 0x00, 0x15, 0x5D, 0x01, 0x02, 0x03, 0x01, 0x01 } };

        // Byte 0 is version 2 and byte 1 the count 1. Six MAC bytes follow, then the subsystem
        // bytes 0x01 0x01, read as 0x0101.
        var device = Assert.Single(leaf.GetDevices());
        Assert.Equal(new MacAddress(new byte[] { 0x00, 0x15, 0x5D, 0x01, 0x02, 0x03 }), device.Mac);
        Assert.Equal((ushort)0x0101, device.SubsystemId);
    }

    [Fact]
    public void APhyI2cBusIsTheAliasOfThe7044sBus()
    {
        var dt = DtsParser.Parse2(@"/dts-v1/;

/ {
    aliases {
        i2c0 = ""/i2c@1000"";
        i2c1 = ""/i2c@2000"";
    };
    i2c@1000 {
    };
    i2c@2000 {
        va7044@28 {
            aphyports {
            };
        };
    };
};
");

        // Both buses have aliases, but only i2c@2000 holds a va7044 node with aphyports. Its alias
        // i2c1 gives the bus number 1.
        Assert.Equal(new byte[] { 1 }, dt.GetI2cBuses());
    }

    [Fact]
    public void FixedBankListNamesEachFullBankByItsNumber()
    {
        // Sizes, then firmware records: degraded (bank 4), healthy (bank 3), UPT, application.
        var data = new[] { 16u * 1024, 32u * 1024, 0u, 0u }.SelectMany(x => ByteConverter.GetBytes(x))
            .Concat(new byte[] { 0x80, 0x06, 4, 0, 0, 0, 4, 0 })
            .Concat(new byte[] { 0x80, 0x02, 3, 0, 0, 0, 3, 0 })
            .Concat(new byte[16]).ToArray();
        // Here the first size, 16 KB, becomes bank 4's used space and the second, 32 KB, becomes
        // bank 3's. That is the order of the two firmware records, not the order of the bank
        // numbers.
        var banks = new BanksInfoFixedLeaf { Data = data }.Banks.ToArray();

        var healthy = Assert.Single(banks, x => x.Number == 3);
        Assert.Equal(BankType.FullHealthy, healthy.Type);
        Assert.Equal(32u, healthy.UsedSpaceKB);
        Assert.Equal(3, healthy.Firmware.Version.Major);
        var degraded = Assert.Single(banks, x => x.Number == 4);
        Assert.Equal(BankType.FullDegraded, degraded.Type);
        Assert.Equal(16u, degraded.UsedSpaceKB);
        Assert.Equal(4, degraded.Firmware.Version.Major);
    }

    [Fact]
    public void ChainWithDuplicatedUnitAddressesIsNotTakenAsTheNetwork()
    {
        var firmware = new byte[] { ProductCodes.GetChipCode(ChipType.VS6320), 0x02, 2, 0, 0, 0, 1, 0 };
        var port = new LeafPort();
        port.Leaves[LeafAddresses.VersionID] = firmware;
        // The last byte repeats the chip code from the version leaf.
        port.Leaves[LeafAddresses.EntityData] = new byte[] { 0, 0, 0, firmware[0] };
        port.Leaves[LeafAddresses.UniqueChipId] = new byte[] { 1, 2, 3, 4, 5, 6 };
        // Two units, local and remote, both at subsystem 1.
        port.Leaves[LeafAddresses.Chain] = new byte[] { 2, 0, 1, 0, 0, 0, 1, 1, 0 };
        var local = new ChipInfo { Address = VcpNetworkAddress.Local, Family = ChipFamily.VS6320, Type = ChipType.VS6320, Firmware = FirmwareInfo.Parse(firmware) };

        // The detector reads every leaf through the fake port's VCP exchange. Because both chain
        // units share subsystem 1, the chain is not used to build the network.
        var network = new HdbtNetworkDetector(port, null, new LocalInfo(ProtocolType.VcpOverHid, local)).Detect();

        // Assert.Same checks that the network holds the very ChipInfo passed in, not a rebuilt
        // one.
        Assert.Same(local, Assert.Single(network.Chips));
    }
}
