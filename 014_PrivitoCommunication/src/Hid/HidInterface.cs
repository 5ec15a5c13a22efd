/*
 * Adapts an HID port to IInterface by wrapping each outgoing buffer in a report prefixed by a
 * report ID and stripping that byte from incoming reports. Send and Receive open the port lazily
 * before every transfer, and report sizes grow in 32-byte steps.
 */
namespace Privito.Communication.Hid
{
    using System;
    using System.Linq;

    public class HidInterface : IInterface
    {
        public const byte REPORT_STEP_SIZE = 32;
        private HidPortName _definition;
        private HidPort _port;

        public HidInterface(string name)
        {
            _definition = new HidPortName(name);
            Name = name;
            _port = HidPort.Create(_definition);
        }

        public PortName Definition { get { return _definition; } }

        public InterfaceType Type { get { return InterfaceType.Hid; } }

        public string Name { get; }

        public string Alias { get { return Name; } }

        public bool IsFullSpeed { get { return _port.IsFullSpeed; } }

        public void Send(byte[] buffer, TransportContext context)
        {
            _port.LazyOpen();
            // A 40-byte buffer gives ID 40/32+1 = 2 and report size 2*32-1 = 63, so 64 bytes are
            // written, with the tail past the payload left zero.
            var reportId = CalcReportId(buffer.Length);
            var reportSize = CalcReportSize(reportId);
            var data = new byte[1 + reportSize];
            data[0] = reportId;
            buffer.CopyTo(data, 1);

            _port.Write(data);
        }

        public byte[] Receive(TransportContext context)
        {
            _port.LazyOpen();
            // Reads the largest report for the link speed: ID 2 gives 63+1 = 64 bytes at full
            // speed, and ID 0x20 gives 1023+1 = 1024 otherwise.
            var reportSize = CalcReportSize(GET_MAX_REPORT_ID(IsFullSpeed));
            var length = 1 + reportSize;
            return _port.Read(length).Skip(1).ToArray();
        }

        public void Close()
        {
            _port.Close();
        }

        public static int GET_MAX_PACKET_SIZE(bool isFs)
        {
            return isFs ? 0x3F : 0x3FF;
        }

        public static byte GET_MAX_REPORT_ID(bool isFs)
        {
            return (byte)(isFs ? 0x02 : 0x20);
        }

        public static byte CalcReportId(int packageLen)
        {
            return (byte)((packageLen / REPORT_STEP_SIZE) + 1);
        }

        public static int CalcReportSize(byte reportId)
        {
            return (reportId * REPORT_STEP_SIZE) - 1;
        }

        public static string[] GetAvailableNames(bool activate)
        {
            return HidPort.GetPortsInfo(activate).Select(x => new HidPortName(x.NativeName).ToString()).ToArray();
        }
    }
}
