/*
 * Declares the libpcap functions used for capture on Linux. EthernetNative uses these for device
 * listing, the create, set and activate sequence, reading and sending packets, and closing. Each
 * set call returns 0 on success.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace Privito.Communication.Ethernet.Native
{
    public class PcapLinuxWrapper
    {
        /// <summary>
        /// The runtime loader resolves this library name.
        /// </summary>
        private const string LIB = "libpcap.so";

        [DllImport(LIB)]
        public static extern IntPtr pcap_lib_version();

        [DllImport(LIB, CharSet = CharSet.Ansi)]
        public static extern int pcap_findalldevs(ref IntPtr alldevs, StringBuilder errbuf);

        [DllImport(LIB)]
        public static extern void pcap_freealldevs(IntPtr alldevs);

        [DllImport(LIB)]
        public static extern void pcap_close(IntPtr device);

        [DllImport(LIB, CharSet = CharSet.Ansi)]
        unsafe public static extern IntPtr pcap_open(string source, int snaplet, int promisc, int to_ms, IntPtr auth, StringBuilder errbuf);

        [DllImport(LIB)]
        unsafe public static extern int pcap_sendpacket(IntPtr device, IntPtr data, int len);

        /// <summary>
        /// Returns the library's packet buffer, caplen bytes long; pkt_header points to a header
        /// struct the caller provides for the library to fill.
        /// </summary>
        [DllImport(LIB)]
        public static extern IntPtr pcap_next(IntPtr device, IntPtr pkt_header);

        [DllImport(LIB)]
        public static extern int pcap_next_ex(IntPtr device, ref IntPtr pkt_header, ref IntPtr pkt_data);

        [DllImport(LIB)]
        public static extern IntPtr pcap_create(string source, StringBuilder errbuf);

        [DllImport(LIB)]
        public static extern int pcap_activate(IntPtr p);

        /// <summary>
        /// The text stays owned by the library; read it with Marshal.PtrToStringAnsi.
        /// </summary>
        [DllImport(LIB)]
        public static extern IntPtr pcap_geterr(IntPtr handle);

        [DllImport(LIB)]
        public static extern int pcap_datalink(IntPtr handle);

        [DllImport(LIB)]
        public static extern int pcap_set_immediate_mode(IntPtr handle, int im_mode);

        [DllImport(LIB)]
        public static extern int pcap_set_timeout(IntPtr handle, int to);

        [DllImport(LIB)]
        public static extern int pcap_set_promisc(IntPtr handle, int prom);
    }
}
