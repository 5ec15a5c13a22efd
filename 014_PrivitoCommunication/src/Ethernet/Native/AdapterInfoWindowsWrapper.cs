/*
 * Lists Windows network adapters through the IP Helper API. GetIfTable is called twice: first to
 * learn the needed buffer size, then to fill the buffer. Only the entry count at the start of the
 * buffer is read. Each index from 1 to that count is then fetched separately with GetIfEntry, and
 * rows with a hardware address of MacAddress.Length bytes become AdapterInfo entries with an
 * uppercase hex MAC.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;

namespace Privito.Communication.Ethernet.Native
{
    public class AdapterInfoWindowsWrapper
    {
        /// <summary>
        /// Mirrors the native MIB_IFROW field by field, so the order, sizes and array lengths must
        /// stay as they are for marshaling to line up. PhyAddress holds up to 8 bytes, of which
        /// PhysAddrLen are used, and Description holds DescriptionLen meaningful bytes.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct MibIfRow
        {
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
            public string Name;
            public uint Index;
            public uint dwType;
            public uint dwMtu;
            public uint dwSpeed;
            public uint PhysAddrLen;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
            public byte[] PhyAddress;
            public uint dwAdminStatus;
            public uint dwOperStatus;
            public uint dwLastChange;
            public uint dwInOctets;
            public uint dwInUcastPkts;
            public uint dwInNUcastPkts;
            public uint dwInDiscards;
            public uint dwInErrors;
            public uint dwInUnknownProtos;
            public uint dwOutOctets;
            public uint dwOutUcastPkts;
            public uint dwOutNUcastPkts;
            public uint dwOutDiscards;
            public uint dwOutErrors;
            public uint dwOutQLen;
            public uint DescriptionLen;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 256)]
            public byte[] Description;
        }

        [DllImport("iphlpapi")]
        private static extern int GetIfEntry(ref MibIfRow pIfRow);

        [DllImport("iphlpapi")]
        private static extern int GetIfTable(
            ref byte pIfRowTable,
            ref int retSize,
            int order);

        public static List<AdapterInfo> GetAdaptersInfo()
        {
            byte temp = 0;
            int length = 0;
            // This sizing call passes an empty buffer, so its return code is not checked. Its only
            // purpose is to write the required size into length.
            GetIfTable(ref temp, ref length, 0);

            byte[] computerInfo = new byte[length];
            // Passing the first array element by reference lets the native code fill the managed
            // array directly, and a failure here throws.
            CheckRetCode(GetIfTable(ref computerInfo[0], ref length, 0));

            List<AdapterInfo> adaptors = new List<AdapterInfo>();

            // The first table field is the entry count, read as a 32-bit value, and
            // indexes start at 1.
            for (int i = 1; i <= BitConverter.ToInt32(computerInfo, 0); i++)
            {
                MibIfRow mibRow = new MibIfRow();
                // Index selects which interface row GetIfEntry fills into mibRow.
                mibRow.Index = (uint)i;

                try
                {
                    // An index that GetIfEntry cannot return is skipped.
                    if (GetIfEntry(ref mibRow) != 0)
                    {
                        continue;
                    }

                    var len = (int)mibRow.PhysAddrLen;

                    // Rows whose address length differs from a MAC length are dropped, including
                    // rows with no hardware address.
                    if (len == MacAddress.Length)
                    {
                        var info = new AdapterInfo();
                        info.Name = mibRow.Name.Trim();
                        info.Description = Encoding.ASCII.GetString(mibRow.Description, 0, Convert.ToInt32(mibRow.DescriptionLen));

                        string macAddress = string.Empty;
                        for (int j = 0; j < MacAddress.Length; j++)
                        {
                            // Each byte becomes two uppercase hex digits with no separators, so
                            // bytes 0x0A and 0xFF give 0AFF.
                            macAddress += string.Format("{0:X2}", mibRow.PhyAddress[j]);
                        }

                        info.Mac = macAddress;

                        adaptors.Add(info);
                    }
                }
                catch (Exception ex)
                {
                    // A failure on one row is logged at debug level, and the loop moves on to the
                    // next index.
                    Logs.Default.Debug($"Failed to get adapter info. Reason: '{ex.Message}'. Stacktrace: {ex.StackTrace}");
                    continue;
                }
            }

            return adaptors;
        }

        /// <summary>
        /// Only the second GetIfTable call goes through this check, and any nonzero code becomes an
        /// InvalidOperationException.
        /// </summary>
        private static void CheckRetCode(int returnCode)
        {
            if (returnCode != 0)
            {
                throw new InvalidOperationException(string.Format("Failed to call WinApi function. Return Code:  {0}", returnCode));
            }
        }
    }
}
