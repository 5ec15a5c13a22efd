/*
 * Keeps the list of local adapters that can send raw frames, plus one background thread that polls
 * the open ones. Register adds an interface and starts the thread, Send opens the adapter for a
 * local MAC on first use, and the thread copies each parsed payload into every interface that
 * Accepts it. _lock guards the device list, the interface list and the thread field; the thread
 * reads and delivers from snapshots taken under it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Privito.Communication.Ethernet.Native;

namespace Privito.Communication.Ethernet
{
    /// <summary>
    /// A local network adapter that can send raw frames.
    /// </summary>
    public class EthernetDevice
    {
        internal EthernetDevice(EthernetNative native, MacAddress mac)
        {
            Native = native;
            Mac = mac;
        }

        internal EthernetNative Native { get; }

        public string Name => Native.Name;

        public string Description => Native.Description;

        public MacAddress Mac { get; }
    }

    /// <summary>
    /// Owns the capture devices. One dispatcher thread reads every open device and hands each
    /// Privito frame to the Ethernet interfaces it is addressed to.
    /// </summary>
    public class EthernetManager
    {
        /// <summary>
        /// Passed to Native.Open when an adapter is first used for sending.
        /// </summary>
        private const int SnapLength = 65536;
        private const int PromiscuousFlag = 1;
        private const int ReadTimeoutMs = 1;

        private readonly object _lock = new object();
        private readonly List<EthernetInterface> _interfaces = new List<EthernetInterface>();
        private List<EthernetDevice> _devices = new List<EthernetDevice>();
        private Thread _dispatcher;
        /// <summary>
        /// Volatile so the dispatcher loop sees the write from StopDispatcher without taking the
        /// lock.
        /// </summary>
        private volatile bool _stopRequested;

        private EthernetManager()
        {
        }

        public static EthernetManager Instance { get; } = new EthernetManager();

        /// <summary>
        /// Lets an interface that sends to the broadcast address take replies that come back
        /// unicast from any device.
        /// </summary>
        public bool AllowUnicastResponseForBroadcastRequest { get; set; }

        public IReadOnlyList<EthernetDevice> RefreshLocalEthernetDevices()
        {
            // Adapters whose MAC resolves to MacAddress.Empty are dropped, so every listed device
            // has a MAC that lookups can match.
            var devices = EthernetNative.GetDevices()
                .Select(x => new EthernetDevice(x, EthernetNative.ResolveMacAddress(x)))
                .Where(x => x.Mac != MacAddress.Empty)
                .ToList();
            lock (_lock)
            {
                // Devices already open stay in use, so their handles are not lost.
                _devices = devices.Select(x => _devices.FirstOrDefault(y => y.Mac == x.Mac && y.Native.IsOpen) ?? x).ToList();
                return _devices.ToArray();
            }
        }

        public void StartDispatcher()
        {
            lock (_lock)
            {
                // A call made while the thread exists does nothing, so Register can call this on
                // every registration.
                if (_dispatcher != null)
                {
                    return;
                }

                _stopRequested = false;
                _dispatcher = new Thread(Dispatch) { IsBackground = true, Name = nameof(EthernetManager) };
                _dispatcher.Start();
            }
        }

        public void StopDispatcher()
        {
            Thread dispatcher;
            lock (_lock)
            {
                dispatcher = _dispatcher;
                _dispatcher = null;
                _stopRequested = true;
            }

            // The thread field is cleared and the stop flag is set under the lock, then the thread
            // is joined outside it, because the loop takes the same lock on each pass; the join
            // gives up after 2 s.
            dispatcher?.Join(2000);
            lock (_lock)
            {
                // Once the thread has stopped, every listed adapter is closed; a later Send opens
                // its adapter again through GetOpenDevice.
                foreach (var device in _devices)
                {
                    device.Native.Close();
                }
            }
        }

        internal void Register(EthernetInterface @interface)
        {
            lock (_lock)
            {
                if (!_interfaces.Contains(@interface))
                {
                    _interfaces.Add(@interface);
                }
            }

            // An interface already in the list is not added twice, so repeated calls from Send are
            // harmless, and the thread is running as soon as any interface exists.
            StartDispatcher();
        }

        internal void Unregister(EthernetInterface @interface)
        {
            lock (_lock)
            {
                _interfaces.Remove(@interface);
            }
        }

        internal void Send(MacAddress localMac, byte[] frame)
        {
            GetOpenDevice(localMac).Native.Write(frame);
        }

        private EthernetDevice GetOpenDevice(MacAddress localMac)
        {
            EthernetDevice device;
            lock (_lock)
            {
                device = _devices.FirstOrDefault(x => x.Mac == localMac);
            }

            // An unknown MAC triggers one adapter refresh before the call fails. The open check
            // and Open then run together under the lock.
            device = device ?? RefreshLocalEthernetDevices().FirstOrDefault(x => x.Mac == localMac)
                ?? throw new InvalidOperationException($"No local Ethernet adapter with MAC {localMac}.");
            lock (_lock)
            {
                if (!device.Native.IsOpen)
                {
                    device.Native.Open(SnapLength, PromiscuousFlag, ReadTimeoutMs);
                }
            }

            return device;
        }

        private void Dispatch()
        {
            while (!_stopRequested)
            {
                EthernetDevice[] devices;
                lock (_lock)
                {
                    // Only open adapters are read, so an adapter takes part in receiving only
                    // after something has been sent through it.
                    devices = _devices.Where(x => x.Native.IsOpen).ToArray();
                }

                bool received = false;
                foreach (var device in devices)
                {
                    byte[] frame;
                    try
                    {
                        frame = device.Native.Read();
                    }
                    catch (Exception ex)
                    {
                        Logs.Default.Debug($"Failed to read Ethernet device {device.Description}.", ex);
                        continue;
                    }

                    if (frame != null)
                    {
                        received = true;
                        Deliver(device, frame);
                    }
                }

                // The thread sleeps 1 ms only after a pass in which no adapter returned a frame,
                // so bursts are drained without delay.
                if (!received)
                {
                    Thread.Sleep(1);
                }
            }
        }

        private void Deliver(EthernetDevice device, byte[] frame)
        {
            if (!EthernetInterface.TryParseFrame(frame, out var destination, out var source, out var payload))
            {
                return;
            }

            EthernetInterface[] targets;
            lock (_lock)
            {
                // Targets are picked under the lock and filled outside it. One frame can reach
                // several interfaces: a broadcast frame from device X goes to both the X port and
                // the broadcast port on that adapter, which receive the same payload array.
                targets = _interfaces.Where(x => x.Accepts(device.Mac, destination, source, AllowUnicastResponseForBroadcastRequest)).ToArray();
            }

            foreach (var target in targets)
            {
                target.Enqueue(payload);
            }
        }
    }
}
