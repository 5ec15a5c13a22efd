using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using Privito.Common.Bytes;

namespace Privito.Communication.Ethernet
{
    /// <summary>
    /// Raw Ethernet to one device (or to all, with the broadcast address): each message travels as
    /// one frame of type 0x8938 holding an HDBT VCP frame. Received payloads are queued by the
    /// EthernetManager dispatcher.
    /// </summary>
    public class EthernetInterface : IInterface
    {
        private const int MacHeaderLength = 2 * MacAddress.Length + 2;

        private readonly EthernetPortName _def;
        private readonly BlockingCollection<byte[]> _received = new BlockingCollection<byte[]>();

        public EthernetInterface(string name)
            : this(new EthernetPortName(name))
        {
        }

        public EthernetInterface(EthernetPortName name)
        {
            _def = name ?? throw new ArgumentNullException(nameof(name));
            EthernetManager.Instance.Register(this);
        }

        public PortName Definition => _def;

        public InterfaceType Type => InterfaceType.Ethernet;

        public string Name => _def;

        public string Alias => _def.RemoteMac.ToString();

        public void Send(byte[] buffer, TransportContext context)
        {
            var hdbt = new HdbtFrame(HdbtProtocolType.VCP, buffer).Serialize();
            var frame = _def.RemoteMac.Bytes
                .Concat(_def.LocalMac.Bytes)
                .Concat(ByteConverter.GetBytes((ushort)EthFrameType.PRIVITO))
                .Concat(hdbt)
                .ToArray();
            EthernetManager.Instance.Register(this);
            EthernetManager.Instance.Send(_def.LocalMac, frame);
            Logs.Get(Name).Trace(() => $"Sent >>>> Data: {Common.HexString.ToHex(buffer, " ")}, Length: {buffer.Length}");
        }

        /// <summary>
        /// Returns the next received payload, or an empty array when none came within the polling
        /// time.
        /// </summary>
        public byte[] Receive(TransportContext context)
        {
            return _received.TryTake(out var payload, CommunicationOptions.DevicePollingTimeout) ? payload : Array.Empty<byte>();
        }

        public void Close()
        {
            EthernetManager.Instance.Unregister(this);
            while (_received.TryTake(out _))
            {
            }
        }

        internal void Enqueue(byte[] payload)
        {
            _received.Add(payload);
        }

        /// <summary>
        /// A frame is for this port when it came in on the port's adapter from the port's device;
        /// a broadcast port takes broadcast frames, and unicast ones too when allowed.
        /// </summary>
        internal bool Accepts(MacAddress adapter, MacAddress destination, MacAddress source, bool allowUnicastForBroadcast)
        {
            if (adapter != _def.LocalMac || source == _def.LocalMac)
            {
                return false;
            }

            if (_def.RemoteMac == MacAddress.Broadcast)
            {
                return destination == MacAddress.Broadcast || allowUnicastForBroadcast;
            }

            return source == _def.RemoteMac;
        }

        internal static bool TryParseFrame(byte[] frame, out MacAddress destination, out MacAddress source, out byte[] payload)
        {
            destination = source = null;
            payload = null;
            if (frame.Length < MacHeaderLength + HdbtHeader.Length
                || ByteConverter.ToUInt16(frame, 2 * MacAddress.Length) != (ushort)EthFrameType.PRIVITO)
            {
                return false;
            }

            try
            {
                var hdbt = HdbtFrame.Deserialize(frame.Skip(MacHeaderLength).ToArray());
                if (hdbt.Header.Protocol != HdbtProtocolType.VCP)
                {
                    return false;
                }

                destination = new MacAddress(frame.Take(MacAddress.Length).ToArray());
                source = new MacAddress(frame.Skip(MacAddress.Length).Take(MacAddress.Length).ToArray());
                payload = hdbt.Payload;
                return true;
            }
            catch (ArgumentException)
            {
                return false;
            }
        }

        public static IEnumerable<string> GetAvailableNames()
        {
            return GetAvailableNames(new[] { MacAddress.Broadcast });
        }

        /// <summary>
        /// One name per local adapter and remote MAC.
        /// </summary>
        public static IEnumerable<string> GetAvailableNames(IEnumerable<MacAddress> remoteMacs)
        {
            var devices = EthernetManager.Instance.RefreshLocalEthernetDevices();
            return devices.SelectMany(device => remoteMacs.Select(remote => (string)new EthernetPortName(device.Mac, remote))).ToArray();
        }
    }
}
