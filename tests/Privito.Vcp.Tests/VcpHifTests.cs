/*
 * Checks VCP-wrapped HIF get and set requests byte for byte as a pseudo-terminal chip receives
 * them. It also checks that a failing return code at either the VCP or the HIF layer throws that
 * layer's exception. It also checks that HIF1 commands are split into requests with their expected
 * reply lengths.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Privito.Common;
using Privito.Communication;
using Privito.Communication.Hif;
using Privito.Communication.Hif1;
using Privito.Communication.Serial;
using Privito.Communication.Vcp;

namespace Privito.Vcp.Tests
{
    public class VcpHifTests
    {
        /// <summary>
        /// This address supplies the 0xFFFF seen in the frame header below.
        /// </summary>
        private static readonly VcpAddress Local = new VcpAddress(MacAddress.Empty, 0, 0xFFFF);

        [Fact]
        public void HifGetAndSetOfALeafOverRifOnAUart()
        {
            using var pty = new Pty();
            var port = new UartInterface(pty.PortName);
            try
            {
                // The HIF API is built on the transport chosen for this UART port.
                var api = TransportHub.GetOrCreate(port).CreateHifApi();

                // The chip echoes the command, leaf and size, adds 8 data bytes and reports
                // CommandReady.
                var chip = PtyChip.Answer(pty, request => HifPacket.Create(request.CommandType, request.LeafAddress, request.LeafSize,
                    new byte[] { 1, 2, 3, 4, 5, 6, 7, 8 }, HifReturnCode.CommandReady));
                var value = api.Get(Local, 0x010300, 8);
                // The request is the sample frame of the server's exchange command.
                Assert.Equal("7E00000000000000000401C100FFFF000000000C0001030000080000", HexString.ToHex(Sent(chip), ""));
                Assert.Equal(new byte[] { 1, 2, 3, 4, 5, 6, 7, 8 }, value);

                // A set reply carries no data.
                chip = PtyChip.Answer(pty, request => HifPacket.Create(request.CommandType, request.LeafAddress, request.LeafSize, null, HifReturnCode.CommandReady));
                api.Set(Local, 0x010100, new byte[] { 0xA1, 0xB2, 0x1B, 0x04 });
                // 0x1B is RIF's escape byte: doubled on the wire, single in the frame.
                Assert.Equal("7E00000000000000000401C100FFFF00" + "0001" + "0010" + "00010100" + "0004" + "A1B21B04" + "0000", HexString.ToHex(Sent(chip), ""));
            }
            finally
            {
                // Clears the hub's transports before the port is closed.
                TransportHub.Clear();
                port.Close();
            }
        }

        /// <summary>
        /// Each row sets one layer's code to a failure and expects that layer's exception type.
        /// </summary>
        [Theory]
        [InlineData(VcpReturnCode.Acknowledgement, HifReturnCode.CommandFailed, typeof(HifReturnCodeException))]
        [InlineData(VcpReturnCode.Acknowledgement, HifReturnCode.CommandNotReady, typeof(HifReturnCodeException))]
        [InlineData(VcpReturnCode.ChecksumError, HifReturnCode.CommandReady, typeof(VcpReturnCodeException))]
        public void AFailingReturnCodeThrows(VcpReturnCode vcpCode, HifReturnCode hifCode, Type expected)
        {
            var carrier = new FakeTransport(ProtocolType.VcpOverRif, request =>
            {
                // Decodes the request, then replies with the same header and leaf but with the
                // row's codes.
                var frame = new VcpFrame(request);
                var packet = new HifPacket(frame.Payload.Bytes);
                // The VCP code goes into the echoed header; the HIF code goes into the packet.
                frame.Header.RetCode = vcpCode;
                return new VcpFrame(frame.Header, HifPacket.Create(packet.CommandType, packet.LeafAddress, packet.LeafSize, new byte[4], hifCode)).Bytes;
            });

            Assert.Throws(expected, () => new HifApi(carrier).Get(Local, 0x20, 4));
        }

        [Fact]
        public void Hif1CommandLengthsComeFromTheirAttributes()
        {
            // A request that starts with EC gets the one byte 100; any other request gets four
            // data bytes.
            var dbg = new FakeTransport(ProtocolType.Hif1OverDbg, request => request[0] == 0xEC
                ? new byte[] { 100 }
                : new byte[] { 0xDE, 0xAD, 0xBE, 0xEF });
            var api = new Hif1Api(new Hif1Transport(dbg, null));

            // EpromReadSetAddress (EC, 4 argument bytes, no data, return code) then EpromRead (ED,
            // no argument, 4 data bytes, no return code).
            var data = api.RunExchange(new byte[] { 0xEC, 0, 0, 0x10, 0, 0xED });

            // One input byte stream becomes two requests: EC with its 4 argument bytes, and ED
            // alone.
            Assert.Equal(new[] { "EC00001000", "ED" }, dbg.Requests.Select(x => HexString.ToHex(x, "")));
            // EC expects 1 reply byte for its return code, and ED expects 4 data bytes.
            Assert.Equal(new int?[] { 1, 4 }, dbg.ExpectedLengths);
            // Only ED's data is returned; EC's return code byte is not part of the result.
            Assert.Equal(new byte[] { 0xDE, 0xAD, 0xBE, 0xEF }, data);
        }

        private static byte[] Sent(Task<byte[]> chip)
        {
            // Waits up to 5 seconds for the chip task to receive a request.
            Assert.True(chip.Wait(5000), "The chip got no request.");
            return chip.Result;
        }

        /// <summary>
        /// Records every request and the expected reply length from its context, then answers with
        /// the given function.
        /// </summary>
        private class FakeTransport : ITransport
        {
            private readonly Func<byte[], byte[]> _answer;

            public FakeTransport(ProtocolType protocol, Func<byte[], byte[]> answer)
            {
                Protocol = protocol;
                _answer = answer;
            }

            public ProtocolType Protocol { get; }

            public string PortName => "fake";

            public PortName PortDefinition => null;

            public System.Collections.Generic.List<byte[]> Requests { get; } = new System.Collections.Generic.List<byte[]>();

            public System.Collections.Generic.List<int?> ExpectedLengths { get; } = new System.Collections.Generic.List<int?>();

            public byte[] Exchange(byte[] request, TransportContext context)
            {
                Requests.Add(request);
                ExpectedLengths.Add(context.Options.ExpectedResponseLength);
                return _answer(request);
            }
        }
    }
}
