/*
 * Wraps one pcap capture device. It can list the usable devices on Windows or Linux, open a handle
 * and send or receive raw frames, and find the device's MAC address. Open performs the
 * platform-specific setup and binds the write, read, close and caplen delegates to the matching
 * native wrapper, so Write, Read and Close do not branch on the platform. Open must run before
 * Write or Read, and Close releases the handle and marks the device closed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using Privito.Common.Platform;

namespace Privito.Communication.Ethernet.Native
{
    public class EthernetNative
    {
        /// <summary>
        /// These delegate types let the shared Read, Write and Close code call whichever wrapper's
        /// functions Open bound.
        /// </summary>
        private delegate void CloseFunc(IntPtr handle);
        private delegate int WriteFunc(IntPtr device, IntPtr data, int len);
        private delegate int ReadFunc(IntPtr handle, ref IntPtr headerPtr, ref IntPtr dataPtr);
        private delegate int ParseCaplenFunc(ref IntPtr header);

        private WriteFunc _write;
        private ReadFunc _read;
        private CloseFunc _close;
        private ParseCaplenFunc _parseCaplen;

        /// <summary>
        /// IntPtr.Zero means no open handle, and IsOpen is derived from it.
        /// </summary>
        private IntPtr _handle = IntPtr.Zero;
        private static readonly string PCAP_WIN_PREFIX = @"\Device\NPF_";

        public bool IsOpen { get => _handle != IntPtr.Zero; }

        public string Id { get; protected set; }
        public string Name { get; protected set; }
        public string Description { get; protected set; }

        public EthernetNative(string name, string description)
        {
            Name = name;
            Description = description;

            if (PlatformInfo.IsWin)
            {
                // On Windows, Id is the device name with the prefix's length cut off, so a name of
                // \Device\NPF_abc gives abc. The name must be at least as long as the prefix.
                Id = Name.Substring(PCAP_WIN_PREFIX.Length);
            }
            else
            {
                Id = Name;
            }
        }

        private int ParseCaplen(ref IntPtr header)
        {
            // caplen is the number of bytes actually captured, which can be less than the frame's
            // length on the wire.
            var headerStructure = (pcap_pkthdr)Marshal.PtrToStructure(header, typeof(pcap_pkthdr));
            return (int)headerStructure.caplen;
        }

        private int ParceCaplen_x64(ref IntPtr header)
        {
            // This is the header layout that Open selects for 64-bit Linux. The struct read must
            // match the native pcap header on the running platform.
            var standard = (pcap_pkthdr_x64)Marshal.PtrToStructure(header, typeof(pcap_pkthdr_x64));
            return (int)standard.caplen;
        }

        public void Open(int snaplen, int flags, int read_timeout)
        {

            if (PlatformInfo.IsWin)
            {
                StringBuilder sb = new StringBuilder(256);
                // On Windows a single pcap_open call applies the snap length, flags and read
                // timeout, and the error text lands in sb.
                _handle = PcapWindowsWrapper.pcap_open(Name, snaplen, flags, read_timeout, IntPtr.Zero, sb);

                if (_handle == IntPtr.Zero)
                {
                    throw new Exception(string.Format("Failed to open ethernet device {0} - {1}", Name, sb));
                }

                this._write = PcapWindowsWrapper.pcap_sendpacket;
                this._read = PcapWindowsWrapper.pcap_next_ex;
                this._close = PcapWindowsWrapper.pcap_close;
            }
            else
            {
                StringBuilder sb = new StringBuilder(256);
                // On Linux the handle is created first and configured before activation, since
                // libpcap accepts these settings only on a handle that is not yet active. The
                // snaplen, flags and read_timeout arguments are not passed here; fixed values are
                // set instead.
                _handle = PcapLinuxWrapper.pcap_create(Name, sb);

                if (_handle == IntPtr.Zero)
                {
                    throw new Exception(string.Format("Failed create handle {0} - {1}", Name, sb));
                }

                // _close is bound straight after creation so that the Close calls on the failure
                // paths below can release the handle.
                this._close = PcapLinuxWrapper.pcap_close;

                if (PcapLinuxWrapper.pcap_set_immediate_mode(_handle, 1) != 0)
                {
                    Close();
                    throw new Exception("Failed to run 'pcap_set_immediate_mode' on the adapter");
                }

                if (PcapLinuxWrapper.pcap_set_timeout(_handle, 1) != 0)
                {
                    Close();
                    throw new Exception("Failed to run 'pcap_set_timeout' on the adapter");
                }

                if (PcapLinuxWrapper.pcap_set_promisc(_handle, 1) != 0)
                {
                    Close();
                    throw new Exception("Failed to run 'pcap_set_promisc' on the adapter");
                }

                int rcode = PcapLinuxWrapper.pcap_activate(_handle);
                // Negative codes from pcap_activate are errors, while positive codes are warnings
                // and are accepted.
                if (rcode < 0)
                {
                    Close();
                    throw new Exception("Failed activate adapter. RetCode = " + rcode.ToString());
                }

                this._read = PcapLinuxWrapper.pcap_next_ex;
                this._write = PcapLinuxWrapper.pcap_sendpacket;
            }

            // The caplen parser is chosen after either branch, because only 64-bit Linux uses the
            // other header layout.
            if (PlatformInfo.Is64Bit && PlatformInfo.IsLinux)
            {
                _parseCaplen = this.ParceCaplen_x64;

            }
            else
            {
                _parseCaplen = this.ParseCaplen;
            }
        }

        public void Close()
        {
            // Close does nothing on a device that is already closed, so calling it twice is
            // harmless.
            if (this.IsOpen)
            {
                this._close(_handle);
                _handle = IntPtr.Zero;
                Logs.Default.Debug("Ethernet device " + this.Description + " closed");
            }
        }

        public void Write(byte[] data)
        {
            unsafe
            {
                // fixed pins the array so the native send gets a stable pointer for the whole
                // call. Any nonzero result is treated as a failed send.
                fixed (byte* source = data)
                {
                    if (this._write.Invoke(_handle, (IntPtr)source, data.Length) != 0)
                    {
                        throw new Exception(string.Format("Failed to send ethernet data. Length: {0}", data.Length));
                    }
                }
            }
        }

        public byte[] Read()
        {
            IntPtr headerPtr = new IntPtr();
            IntPtr dataPtr = new IntPtr();
            // pcap_next_ex returns 1 when a packet is read, 0 when the read timeout expires, and a
            // negative value on error.
            int ok = _read(_handle, ref headerPtr, ref dataPtr);

            if (ok < 0)
            {
                throw new Exception("Failed to read ethernet data. RetCode = " + ok.ToString());
            }

            // timeout
            if (ok == 0)
            {
                return null;
            }

            int length = this._parseCaplen(ref headerPtr);
            byte[] rawData = new byte[length];

            // The bytes are copied at once because the data pointer belongs to libpcap and stays
            // valid only until the next read.
            System.Runtime.InteropServices.Marshal.Copy(dataPtr, rawData, 0, length);

            return rawData;
        }

        /// <summary>
        /// Looks up adapter information for the current platform and returns the MAC of the first
        /// adapter whose name contains this device's Id. When nothing matches, it returns
        /// MacAddress.Empty.
        /// </summary>
        public static MacAddress ResolveMacAddress(EthernetNative device)
        {
            List<AdapterInfo> infos = null;

            if (PlatformInfo.IsWin)
            {
                infos = AdapterInfoWindowsWrapper.GetAdaptersInfo();
            }
            else if (PlatformInfo.IsLinux)
            {
                infos = AdapterInfoLinuxWrapper.GetAdaptersInfo(device);
            }
            else
            {
                throw new PlatformNotSupportedException();
            }

            var adapterInfo = infos.FirstOrDefault(x => { return x.Name.Contains(device.Id); });

            if (adapterInfo == null)
            {
                return MacAddress.Empty;
            }

            return new MacAddress(adapterInfo.Mac);
        }

        /// <summary>
        /// Returns collection of available ethernet network devices for current platform type
        /// </summary>        
        public static List<EthernetNative> GetDevices()
        {
            if (PlatformInfo.IsWin)
            {
                return GetWinDevices();
            }
            else if (PlatformInfo.IsLinux)
            {
                return GetLinuxDevices();
            }
            else
            {
                throw new PlatformNotSupportedException();
            }
        }

        /// <summary>
        /// Returns collection of available ethernet network devices
        /// </summary>        
        public static List<EthernetNative> GetWinDevices()
        {
            List<EthernetNative> devices = new List<EthernetNative>();

            IntPtr alldevs = IntPtr.Zero;
            StringBuilder errbuf = new StringBuilder(256);

            // pcap_findalldevs returns -1 on failure, and the error text in errbuf then becomes
            // the exception message.
            if (PcapWindowsWrapper.pcap_findalldevs(ref alldevs, errbuf) != -1)
            {
                var current = alldevs;

                try
                {
                    while (current != IntPtr.Zero)
                    {
                        // The device list is a native linked list walked through next. The finally
                        // block frees it even if marshaling a node throws.
                        var capDevice = (pcap_if)Marshal.PtrToStructure(current, typeof(pcap_if));
                        var description = capDevice.description.ToLower();

                        // Descriptions are compared in lower case. The first three are substring
                        // tests, and the last two must match the whole description.
                        if (description.Contains("virtual")
                            || description.Contains("loopback")
                            || description.Contains("oracle")
                            || description == "ndiswan adapter"
                            || description == "microsoft")
                        {
                            current = capDevice.next;
                            continue;
                        }

                        var device = new EthernetNative(capDevice.name, capDevice.description);
                        devices.Add(device);

                        current = capDevice.next;
                    }
                }
                finally
                {
                    PcapWindowsWrapper.pcap_freealldevs(alldevs);
                }
            }
            else
            {
                throw new Exception(errbuf.ToString());
            }

            return devices;
        }

        public static List<EthernetNative> GetLinuxDevices()
        {
            List<EthernetNative> devices = new List<EthernetNative>();

            IntPtr alldevs = IntPtr.Zero;
            StringBuilder errbuf = new StringBuilder(256);

            if (PcapLinuxWrapper.pcap_findalldevs(ref alldevs, errbuf) != -1)
            {
                var current = alldevs;

                try
                {
                    while (current != IntPtr.Zero)
                    {
                        var capDevice = (pcap_if)Marshal.PtrToStructure(current, typeof(pcap_if));
                        var name = capDevice.name.ToLower();

                        // These are substring tests on the lower-case name, so any name containing
                        // lo, for example, is skipped, not only the loopback device itself.
                        if (name.Contains("blue")
                            || name.Contains("lo")
                            || name.Contains("wlp")
                            || name.Contains("any")
                            || name.Contains("queue")
                            )
                        {
                            current = capDevice.next;
                            continue;
                        }

                        // Linux devices can have no description, so NA is used instead.
                        var device = new EthernetNative(capDevice.name, capDevice.description ?? "NA");
                        devices.Add(device);

                        current = capDevice.next;
                    }
                }
                finally
                {
                    PcapLinuxWrapper.pcap_freealldevs(alldevs);
                }
            }
            else
            {
                throw new Exception(errbuf.ToString());
            }

            return devices;
        }
    }
}
