/*
 * Defines fixed-layout binary records exchanged with an APhy device. Each struct pairs a Size
 * constant with a Serialize/Deserialize pair. Serialize allocates a new array of exactly Size
 * bytes and writes every field at a hard-coded offset, using ByteConverter for multi-byte values;
 * Deserialize reads the same offsets back into the struct's own fields. Fields are packed back to
 * back with no alignment padding, so a multi-byte value can start at an odd offset. Because both
 * directions use the same ByteConverter helpers, byte order stays consistent on a round trip,
 * whatever that order is.
 */
using System.Runtime.InteropServices;
using Privito.Common.Bytes;

namespace Privito.Communication.APhy
{
    /// <summary>
    /// Packed 36-byte layout: single bytes at 0–9, id6High at 10–13, id6Low at 14–15, manufactoreId
    /// at 16–17, productId at 18–19, eleven single bytes at 20–30, wcrc at 31–32, rmc at 33 and
    /// rcrc at 34–35. Summing the widths gives 10+4+2+2+2+11+2+1+2 = 36.
    /// </summary>
    public struct APhyDeviceCapabilities
    {
        /// <summary>
        /// Must equal the sum of all field widths. Adding, removing or resizing a field means
        /// changing this constant and the offsets in both Serialize and Deserialize together, or
        /// the two directions disagree.
        /// </summary>
        public const int Size = 36;

        public byte acmpVersion;
        public byte acmpAddr;
        public byte acmpSecAddr;
        public byte acmpBcstAddr;
        public byte acmpMode;
        public byte acmpMnVer;
        public byte acmpM0State;
        public byte acmpMNState;
        public byte nofPorts;
        public byte nofALs;
        /// <summary>
        /// MarshalAs only affects Marshal-based interop conversion. Serialize below writes this
        /// value by hand and does not consult the attribute.
        /// </summary>
        [MarshalAs(UnmanagedType.U4)] public uint id6High;
        public ushort id6Low;
        public ushort manufactoreId;
        public ushort productId;
        public byte interfaceCode;
        public byte interruptCode;
        public byte bistState;
        public byte timeBaseState;
        public byte timeBaseEn;
        public byte rsrtState;
        public byte rsrtEn;
        public byte rsrtNval;
        public byte essCciFusaEn;
        public byte essCciFusaMode;
        public byte wmc;
        public ushort wcrc;
        public byte rmc;
        public ushort rcrc;

        public byte[] Serialize()
        {
            // A fresh zeroed buffer each call; every byte 0–35 is overwritten below, so no zero
            // filler remains.
            byte[] b = new byte[Size];
            b[0] = acmpVersion;
            b[1] = acmpAddr;
            b[2] = acmpSecAddr;
            b[3] = acmpBcstAddr;
            b[4] = acmpMode;
            b[5] = acmpMnVer;
            b[6] = acmpM0State;
            b[7] = acmpMNState;
            b[8] = nofPorts;
            b[9] = nofALs;
            // This 4-byte value occupies 10–13, which is why the next field starts at 14.
            ByteConverter.CopyBytes(id6High, b, 10);
            ByteConverter.CopyBytes(id6Low, b, 14);
            ByteConverter.CopyBytes(manufactoreId, b, 16);
            ByteConverter.CopyBytes(productId, b, 18);
            b[20] = interfaceCode;
            b[21] = interruptCode;
            b[22] = bistState;
            b[23] = timeBaseState;
            b[24] = timeBaseEn;
            b[25] = rsrtState;
            b[26] = rsrtEn;
            b[27] = rsrtNval;
            b[28] = essCciFusaEn;
            b[29] = essCciFusaMode;
            b[30] = wmc;
            // Starts at odd offset 31 because the one-byte wmc sits at 30; the layout has no
            // padding to realign it.
            ByteConverter.CopyBytes(wcrc, b, 31);
            b[33] = rmc;
            ByteConverter.CopyBytes(rcrc, b, 34);
            return b;
        }

        /// <summary>
        /// Assigns into this struct's own fields, so call it on a variable rather than on a
        /// temporary copy, or the result is lost. The array must hold at least 36 bytes; bytes past
        /// 35 are never read, and indexing a shorter array throws IndexOutOfRangeException.
        /// </summary>
        public void Deserialize(byte[] bytes)
        {
            acmpVersion = bytes[0];
            acmpAddr = bytes[1];
            acmpSecAddr = bytes[2];
            acmpBcstAddr = bytes[3];
            acmpMode = bytes[4];
            acmpMnVer = bytes[5];
            acmpM0State = bytes[6];
            acmpMNState = bytes[7];
            nofPorts = bytes[8];
            nofALs = bytes[9];
            id6High = ByteConverter.ToUInt32(bytes, 10);
            id6Low = ByteConverter.ToUInt16(bytes, 14);
            manufactoreId = ByteConverter.ToUInt16(bytes, 16);
            productId = ByteConverter.ToUInt16(bytes, 18);
            interfaceCode = bytes[20];
            interruptCode = bytes[21];
            bistState = bytes[22];
            timeBaseState = bytes[23];
            timeBaseEn = bytes[24];
            rsrtState = bytes[25];
            rsrtEn = bytes[26];
            rsrtNval = bytes[27];
            essCciFusaEn = bytes[28];
            essCciFusaMode = bytes[29];
            wmc = bytes[30];
            // Reads offset 31 to mirror Serialize; any offset change must be made on both sides.
            wcrc = ByteConverter.ToUInt16(bytes, 31);
            rmc = bytes[33];
            rcrc = ByteConverter.ToUInt16(bytes, 34);
        }
    }
    
    /// <summary>
    /// Packed 24-byte layout: single bytes at 0–9, MinPayloadLength at 10–11, LenEn at 12, LenThr
    /// at 13–14, five single bytes at 15–19, RateMax at 20–21 and RateMin at 22–23. The widths sum
    /// to 10+2+1+2+5+2+2 = 24.
    /// </summary>
    public struct BistTxConfigFrame
    {
        public const int Size = 24;

        public byte QoS;
        public byte Priority;
        public byte InterPacketGap;
        public byte PayloadLength;
        public byte TAddress;
        public byte Mode;
        public byte Pattern;
        public byte OddByteIndication;
        public byte BadAHeader;
        public byte BurstLength;
        public ushort MinPayloadLength;
        public byte LenEn;
        public ushort LenThr;
        public byte TsHostSelect;
        public byte OrderAHeader;
        public byte AddMessageCounter;
        public byte AddTimestamp;
        public byte AddCrc;
        public ushort RateMax;
        public ushort RateMin;

        public byte[] Serialize()
        {
            // Every position 0–23 is written below, so the zero-initialised buffer leaves no
            // untouched bytes.
            byte[] b = new byte[Size];
            b[0] = QoS;
            b[1] = Priority;
            b[2] = InterPacketGap;
            b[3] = PayloadLength;
            b[4] = TAddress;
            b[5] = Mode;
            b[6] = Pattern;
            b[7] = OddByteIndication;
            b[8] = BadAHeader;
            b[9] = BurstLength;
            ByteConverter.CopyBytes(MinPayloadLength, b, 10);
            b[12] = LenEn;
            // LenThr lands on odd offset 13 because the single byte LenEn at 12 precedes it.
            ByteConverter.CopyBytes(LenThr, b, 13);
            b[15] = TsHostSelect;
            b[16] = OrderAHeader;
            b[17] = AddMessageCounter;
            b[18] = AddTimestamp;
            b[19] = AddCrc;
            // RateMax precedes RateMin on the wire, so swapping these lines changes the format.
            ByteConverter.CopyBytes(RateMax, b, 20);
            ByteConverter.CopyBytes(RateMin, b, 22);
            return b;
        }

        /// <summary>
        /// Needs at least 24 bytes in the array. Direct byte indexing throws
        /// IndexOutOfRangeException on a shorter array.
        /// </summary>
        public void Deserialize(byte[] bytes)
        {
            QoS = bytes[0];
            Priority = bytes[1];
            InterPacketGap = bytes[2];
            PayloadLength = bytes[3];
            TAddress = bytes[4];
            Mode = bytes[5];
            Pattern = bytes[6];
            OddByteIndication = bytes[7];
            BadAHeader = bytes[8];
            BurstLength = bytes[9];
            MinPayloadLength = ByteConverter.ToUInt16(bytes, 10);
            LenEn = bytes[12];
            LenThr = ByteConverter.ToUInt16(bytes, 13);
            TsHostSelect = bytes[15];
            OrderAHeader = bytes[16];
            AddMessageCounter = bytes[17];
            AddTimestamp = bytes[18];
            AddCrc = bytes[19];
            RateMax = ByteConverter.ToUInt16(bytes, 20);
            RateMin = ByteConverter.ToUInt16(bytes, 22);
        }
    }
    
    /// <summary>
    /// A single 4-byte unsigned value at offset 0.
    /// </summary>
    public struct BistTxCounterFrame
    {
        public const int Size = 4;

        [MarshalAs(UnmanagedType.U4)]
        public uint value;

        public byte[] Serialize()
        {
            // Uses the literal 4 rather than Size. The two must be kept equal if the width ever
            // changes.
            byte[] b = new byte[4];
            ByteConverter.CopyBytes(value, b, 0);
            return b;
        }

        /// <summary>
        /// Reads only the first four bytes; any extra bytes in the array are ignored.
        /// </summary>
        public void Deserialize(byte[] bytes)
        {
            value = ByteConverter.ToUInt32(bytes, 0);
        }
    }

    /// <summary>
    /// Packed 12-byte layout: two single bytes at 0 and 1, then five ushorts at 2, 4, 6, 8 and 10,
    /// each two bytes wide.
    /// </summary>
    public struct CsiSkewParams
    {
        public const int Size = 12;

        public byte initial;
        public byte periodic;
        public ushort timeInitial;
        public ushort timePeriodic;
        public ushort timeBetweenSkew;
        public ushort timeDeskewWatchdog;
        public ushort vcMidFrameBmap;

        public byte[] Serialize()
        {
            // Qualifies Size with the type name, which resolves to the same constant as the
            // unqualified Size used elsewhere.
            byte[] b = new byte[CsiSkewParams.Size];
            b[0] = initial;
            b[1] = periodic;
            ByteConverter.CopyBytes(timeInitial, b, 2);
            ByteConverter.CopyBytes(timePeriodic, b, 4);
            ByteConverter.CopyBytes(timeBetweenSkew, b, 6);
            ByteConverter.CopyBytes(timeDeskewWatchdog, b, 8);
            ByteConverter.CopyBytes(vcMidFrameBmap, b, 10);
            return b;
        }

        /// <summary>
        /// Offsets mirror Serialize exactly. The array must have at least 12 bytes.
        /// </summary>
        public void Deserialize(byte[] bytes)
        {
            initial = bytes[0];
            periodic = bytes[1];
            timeInitial = ByteConverter.ToUInt16(bytes, 2);
            timePeriodic = ByteConverter.ToUInt16(bytes, 4);
            timeBetweenSkew = ByteConverter.ToUInt16(bytes, 6);
            timeDeskewWatchdog = ByteConverter.ToUInt16(bytes, 8);
            vcMidFrameBmap = ByteConverter.ToUInt16(bytes, 10);
        }
    }

    /// <summary>
    /// Three bytes in the order newVc, originalVc, inputPort.
    /// </summary>
    public struct CsiVcRoutingInfo
    {
        public const int Size = 3;

        public byte newVc;
        public byte originalVc;
        public byte inputPort;

        public byte[] Serialize()
        {
            // The array initializer takes its length from the element count. Size must be updated
            // by hand if an element is added here.
            return new byte[] {newVc, originalVc, inputPort};
        }

        /// <summary>
        /// Index order must match the initializer order in Serialize, or the fields swap on a round
        /// trip.
        /// </summary>
        public void Deserialize(byte[] bytes)
        {
            newVc = bytes[0];
            originalVc = bytes[1];
            inputPort = bytes[2];
        }
    }

    /// <summary>
    /// Six unsigned 32-bit counters packed at offsets 0, 4, 8, 12, 16 and 20, for 6 × 4 = 24 bytes.
    /// </summary>
    public struct CsiSrcErrCounters
    {
        public const int Size = 24;

        [MarshalAs(UnmanagedType.U4)] public uint asyncMemory;
        [MarshalAs(UnmanagedType.U4)] public uint idi;
        [MarshalAs(UnmanagedType.U4)] public uint crc16;
        [MarshalAs(UnmanagedType.U4)] public uint overflow;
        [MarshalAs(UnmanagedType.U4)] public uint packetGenNotReady;
        [MarshalAs(UnmanagedType.U4)] public uint badLength;

        public byte[] Serialize()
        {
            byte[] b = new byte[CsiSrcErrCounters.Size];
            ByteConverter.CopyBytes(asyncMemory, b, 0);
            ByteConverter.CopyBytes(idi, b, 4);
            ByteConverter.CopyBytes(crc16, b, 8);
            ByteConverter.CopyBytes(overflow, b, 12);
            ByteConverter.CopyBytes(packetGenNotReady, b, 16);
            ByteConverter.CopyBytes(badLength, b, 20);
            return b;
        }

        /// <summary>
        /// Each counter is read back from its multiple-of-four offset. The array must be at least
        /// 24 bytes.
        /// </summary>
        public void Deserialize(byte[] bytes)
        {
            asyncMemory = ByteConverter.ToUInt32(bytes, 0);
            idi = ByteConverter.ToUInt32(bytes, 4);
            crc16 = ByteConverter.ToUInt32(bytes, 8);
            overflow = ByteConverter.ToUInt32(bytes, 12);
            packetGenNotReady = ByteConverter.ToUInt32(bytes, 16);
            badLength = ByteConverter.ToUInt32(bytes, 20);
        }
    }

    /// <summary>
    /// Packed 5-byte layout: three single bytes at 0–2 and vpg_pkt_size at 3–4.
    /// </summary>
    public struct CyletraSnkVpgConfig
    {
        public const int Size = 5;

        public byte idALL;
        public byte vpg_vc_vcx;
        public byte vpg_orientation;
        public ushort vpg_pkt_size;

        public byte[] Serialize()
        {
            byte[] b = new byte[Size];
            b[0] = idALL;
            b[1] = vpg_vc_vcx;
            b[2] = vpg_orientation;
            // The two-byte size starts at offset 3, immediately after the three single bytes.
            ByteConverter.CopyBytes(vpg_pkt_size, b, 3);
            return b;
        }

        public void Deserialize(byte[] bytes)
        {
            idALL = bytes[0];
            vpg_vc_vcx = bytes[1];
            vpg_orientation = bytes[2];
            vpg_pkt_size = ByteConverter.ToUInt16(bytes, 3);
        }
    }

    /// <summary>
    /// Three single bytes in the order vcVcx, isHorizontal, isFullHD, with no multi-byte fields.
    /// </summary>
    public struct CyletraSrcVpgConfig
    {
        public const int Size = 3;

        public byte vcVcx;
        public byte isHorizontal;
        public byte isFullHD;

        public byte[] Serialize()
        {
            return new byte[] {vcVcx, isHorizontal, isFullHD};
        }

        /// <summary>
        /// Reads indices 0–2 in the same order that Serialize's initializer writes them.
        /// </summary>
        public void Deserialize(byte[] bytes)
        {
            vcVcx = bytes[0];
            isHorizontal = bytes[1];
            isFullHD = bytes[2];
        }
    }

    /// <summary>
    /// Two bytes, with the new data type first and the original second.
    /// </summary>
    public struct CsiConvRecord
    {
        public const int Size = 2;

        public byte newDataType;
        public byte origDataType;

        public byte[] Serialize()
        {
            return new byte[] {newDataType, origDataType};
        }

        public void Deserialize(byte[] bytes)
        {
            newDataType = bytes[0];
            origDataType = bytes[1];
        }
    }

    /// <summary>
    /// Five signed 32-bit values at 0, 4, 8, 12 and 16, followed by the unsigned wd_timeout at
    /// 20–23, for 24 bytes in total.
    /// </summary>
    public struct Va70xxMngInfo
    {
        public const int Size = 24;

        public int log_i2c_addr;
        public int phy_i2c_addr;
        public int mc_i2c_addr;
        public int cfg_log_i2c_addr;
        public int cfg_phy_i2c_addr;
        [MarshalAs(UnmanagedType.U4)] public uint wd_timeout;

        public byte[] Serialize()
        {
            byte[] b = new byte[Size];
            // The int fields go through the int overload here and come back through ToInt32 in
            // Deserialize. Changing a field to uint means changing both calls.
            ByteConverter.CopyBytes(log_i2c_addr, b, 0);
            ByteConverter.CopyBytes(phy_i2c_addr, b, 4);
            ByteConverter.CopyBytes(mc_i2c_addr, b, 8);
            ByteConverter.CopyBytes(cfg_log_i2c_addr, b, 12);
            ByteConverter.CopyBytes(cfg_phy_i2c_addr, b, 16);
            ByteConverter.CopyBytes(wd_timeout, b, 20);
            return b;
        }

        /// <summary>
        /// Reads the signed fields with ToInt32 and only the last one with ToUInt32, matching each
        /// field's declared type.
        /// </summary>
        public void Deserialize(byte[] bytes)
        {
            log_i2c_addr = ByteConverter.ToInt32(bytes, 0);
            phy_i2c_addr = ByteConverter.ToInt32(bytes, 4);
            mc_i2c_addr = ByteConverter.ToInt32(bytes, 8);
            cfg_log_i2c_addr = ByteConverter.ToInt32(bytes, 12);
            cfg_phy_i2c_addr = ByteConverter.ToInt32(bytes, 16);
            wd_timeout = ByteConverter.ToUInt32(bytes, 20);
        }
    }

    /// <summary>
    /// Three ushorts at 0, 2 and 4, for six bytes.
    /// </summary>
    public struct HostApplication
    {
        public const int Size = 6;

        public ushort deviceId;
        public ushort socket;
        public ushort aphyPort;

        public byte[] Serialize()
        {
            byte[] b = new byte[Size];
            ByteConverter.CopyBytes(deviceId, b, 0);
            ByteConverter.CopyBytes(socket, b, 2);
            ByteConverter.CopyBytes(aphyPort, b, 4);
            return b;
        }

        public void Deserialize(byte[] bytes)
        {
            deviceId = ByteConverter.ToUInt16(bytes, 0);
            socket = ByteConverter.ToUInt16(bytes, 2);
            aphyPort = ByteConverter.ToUInt16(bytes, 4);
        }
    }

    /// <summary>
    /// Packed 143-byte layout. bus at 0, slave at 1, speed_hz at 2–5, five single bytes at 6–10,
    /// six shorts at 11–22, then ten pinmux groups of base, off and val at 12 bytes each from
    /// offset 23. Group k (mosi = 0 … it = 9) puts base at 23+12k, off at 27+12k and val at 31+12k;
    /// for it, k = 9 gives 131, 135 and 139, ending at byte 142 and so 23 + 120 = 143.
    /// </summary>
    public struct AGenSt_mngFwProgInitSpiCmdReq
    {
        public const int Size = 143;

        public byte bus;
        public byte slave;
        [MarshalAs(UnmanagedType.U4)] public uint speed_hz;
        public byte bits_per_word;
        public byte mode;
        public byte lsb_first;
        public byte setGpioData;
        public byte setPinmuxData;
        /// <summary>
        /// The gpio fields are signed shorts, written with the short overload and read back with
        /// ToInt16.
        /// </summary>
        public short gpioCS0;
        public short gpioCS1;
        public short gpioCS2;
        public short gpioCS3;
        public short gpioRDR;
        public short gpioIT;
        /// <summary>
        /// Within each group, base and off are unsigned while val is a signed int. Each field uses
        /// the matching ByteConverter overload on both sides.
        /// </summary>
        [MarshalAs(UnmanagedType.U4)] public uint pinmux_mosi_base;
        [MarshalAs(UnmanagedType.U4)] public uint pinmux_mosi_off;
        public int pinmux_mosi_val;
        [MarshalAs(UnmanagedType.U4)] public uint pinmux_miso_base;
        [MarshalAs(UnmanagedType.U4)] public uint pinmux_miso_off;
        public int pinmux_miso_val;
        [MarshalAs(UnmanagedType.U4)] public uint pinmux_sck_base;
        [MarshalAs(UnmanagedType.U4)] public uint pinmux_sck_off;
        public int pinmux_sck_val;
        [MarshalAs(UnmanagedType.U4)] public uint pinmux_csn_base;
        [MarshalAs(UnmanagedType.U4)] public uint pinmux_csn_off;
        public int pinmux_csn_val;
        [MarshalAs(UnmanagedType.U4)] public uint pinmux_cs0_base;
        [MarshalAs(UnmanagedType.U4)] public uint pinmux_cs0_off;
        public int pinmux_cs0_val;
        [MarshalAs(UnmanagedType.U4)] public uint pinmux_cs1_base;
        [MarshalAs(UnmanagedType.U4)] public uint pinmux_cs1_off;
        public int pinmux_cs1_val;
        [MarshalAs(UnmanagedType.U4)] public uint pinmux_cs2_base;
        [MarshalAs(UnmanagedType.U4)] public uint pinmux_cs2_off;
        public int pinmux_cs2_val;
        [MarshalAs(UnmanagedType.U4)] public uint pinmux_cs3_base;
        [MarshalAs(UnmanagedType.U4)] public uint pinmux_cs3_off;
        public int pinmux_cs3_val;
        [MarshalAs(UnmanagedType.U4)] public uint pinmux_rdr_base;
        [MarshalAs(UnmanagedType.U4)] public uint pinmux_rdr_off;
        public int pinmux_rdr_val;
        [MarshalAs(UnmanagedType.U4)] public uint pinmux_it_base;
        [MarshalAs(UnmanagedType.U4)] public uint pinmux_it_off;
        public int pinmux_it_val;

        public byte[] Serialize()
        {
            // All 143 bytes are overwritten below, so none of the buffer keeps its zero default.
            byte[] b = new byte[Size];
            b[0] = bus;
            b[1] = slave;
            ByteConverter.CopyBytes(speed_hz, b, 2);
            b[6] = bits_per_word;
            b[7] = mode;
            b[8] = lsb_first;
            b[9] = setGpioData;
            b[10] = setPinmuxData;
            // The six gpio shorts follow the single bytes at odd offsets 11, 13, 15, 17, 19 and
            // 21, each two bytes apart.
            ByteConverter.CopyBytes(gpioCS0, b, 11);
            ByteConverter.CopyBytes(gpioCS1, b, 13);
            ByteConverter.CopyBytes(gpioCS2, b, 15);
            ByteConverter.CopyBytes(gpioCS3, b, 17);
            ByteConverter.CopyBytes(gpioRDR, b, 19);
            ByteConverter.CopyBytes(gpioIT, b, 21);
            // The pinmux groups go out in the order mosi, miso, sck, csn, cs0, cs1, cs2, cs3, rdr,
            // it. Reordering them changes every later offset.
            ByteConverter.CopyBytes(pinmux_mosi_base, b, 23);
            ByteConverter.CopyBytes(pinmux_mosi_off, b, 27);
            ByteConverter.CopyBytes(pinmux_mosi_val, b, 31);
            ByteConverter.CopyBytes(pinmux_miso_base, b, 35);
            ByteConverter.CopyBytes(pinmux_miso_off, b, 39);
            ByteConverter.CopyBytes(pinmux_miso_val, b, 43);
            ByteConverter.CopyBytes(pinmux_sck_base, b, 47);
            ByteConverter.CopyBytes(pinmux_sck_off, b, 51);
            ByteConverter.CopyBytes(pinmux_sck_val, b, 55);
            ByteConverter.CopyBytes(pinmux_csn_base, b, 59);
            ByteConverter.CopyBytes(pinmux_csn_off, b, 63);
            ByteConverter.CopyBytes(pinmux_csn_val, b, 67);
            ByteConverter.CopyBytes(pinmux_cs0_base, b, 71);
            ByteConverter.CopyBytes(pinmux_cs0_off, b, 75);
            ByteConverter.CopyBytes(pinmux_cs0_val, b, 79);
            ByteConverter.CopyBytes(pinmux_cs1_base, b, 83);
            ByteConverter.CopyBytes(pinmux_cs1_off, b, 87);
            ByteConverter.CopyBytes(pinmux_cs1_val, b, 91);
            ByteConverter.CopyBytes(pinmux_cs2_base, b, 95);
            ByteConverter.CopyBytes(pinmux_cs2_off, b, 99);
            ByteConverter.CopyBytes(pinmux_cs2_val, b, 103);
            ByteConverter.CopyBytes(pinmux_cs3_base, b, 107);
            ByteConverter.CopyBytes(pinmux_cs3_off, b, 111);
            ByteConverter.CopyBytes(pinmux_cs3_val, b, 115);
            ByteConverter.CopyBytes(pinmux_rdr_base, b, 119);
            ByteConverter.CopyBytes(pinmux_rdr_off, b, 123);
            ByteConverter.CopyBytes(pinmux_rdr_val, b, 127);
            ByteConverter.CopyBytes(pinmux_it_base, b, 131);
            ByteConverter.CopyBytes(pinmux_it_off, b, 135);
            ByteConverter.CopyBytes(pinmux_it_val, b, 139);
            return b;
        }

        /// <summary>
        /// Expects at least 143 bytes. Every offset here must stay identical to the ones Serialize
        /// writes.
        /// </summary>
        public void Deserialize(byte[] bytes)
        {
            bus = bytes[0];
            slave = bytes[1];
            speed_hz = ByteConverter.ToUInt32(bytes, 2);
            bits_per_word = bytes[6];
            mode = bytes[7];
            lsb_first = bytes[8];
            setGpioData = bytes[9];
            setPinmuxData = bytes[10];
            gpioCS0 = ByteConverter.ToInt16(bytes, 11);
            gpioCS1 = ByteConverter.ToInt16(bytes, 13);
            gpioCS2 = ByteConverter.ToInt16(bytes, 15);
            gpioCS3 = ByteConverter.ToInt16(bytes, 17);
            gpioRDR = ByteConverter.ToInt16(bytes, 19);
            gpioIT = ByteConverter.ToInt16(bytes, 21);
            // The first pinmux group starts at 23, right after gpioIT occupies 21–22.
            pinmux_mosi_base = ByteConverter.ToUInt32(bytes, 23);
            pinmux_mosi_off = ByteConverter.ToUInt32(bytes, 27);
            pinmux_mosi_val = ByteConverter.ToInt32(bytes, 31);
            pinmux_miso_base = ByteConverter.ToUInt32(bytes, 35);
            pinmux_miso_off = ByteConverter.ToUInt32(bytes, 39);
            pinmux_miso_val = ByteConverter.ToInt32(bytes, 43);
            pinmux_sck_base = ByteConverter.ToUInt32(bytes, 47);
            pinmux_sck_off = ByteConverter.ToUInt32(bytes, 51);
            pinmux_sck_val = ByteConverter.ToInt32(bytes, 55);
            pinmux_csn_base = ByteConverter.ToUInt32(bytes, 59);
            pinmux_csn_off = ByteConverter.ToUInt32(bytes, 63);
            pinmux_csn_val = ByteConverter.ToInt32(bytes, 67);
            pinmux_cs0_base = ByteConverter.ToUInt32(bytes, 71);
            pinmux_cs0_off = ByteConverter.ToUInt32(bytes, 75);
            pinmux_cs0_val = ByteConverter.ToInt32(bytes, 79);
            pinmux_cs1_base = ByteConverter.ToUInt32(bytes, 83);
            pinmux_cs1_off = ByteConverter.ToUInt32(bytes, 87);
            pinmux_cs1_val = ByteConverter.ToInt32(bytes, 91);
            pinmux_cs2_base = ByteConverter.ToUInt32(bytes, 95);
            pinmux_cs2_off = ByteConverter.ToUInt32(bytes, 99);
            pinmux_cs2_val = ByteConverter.ToInt32(bytes, 103);
            pinmux_cs3_base = ByteConverter.ToUInt32(bytes, 107);
            pinmux_cs3_off = ByteConverter.ToUInt32(bytes, 111);
            pinmux_cs3_val = ByteConverter.ToInt32(bytes, 115);
            pinmux_rdr_base = ByteConverter.ToUInt32(bytes, 119);
            pinmux_rdr_off = ByteConverter.ToUInt32(bytes, 123);
            pinmux_rdr_val = ByteConverter.ToInt32(bytes, 127);
            // The last group starts at 23 + 12 × 9 = 131, and its val ends at the final byte, 142.
            pinmux_it_base = ByteConverter.ToUInt32(bytes, 131);
            pinmux_it_off = ByteConverter.ToUInt32(bytes, 135);
            pinmux_it_val = ByteConverter.ToInt32(bytes, 139);
        }
    }

    /// <summary>
    /// Seven unsigned 32-bit values at offsets 0, 4, 8, 12, 16, 20 and 24, for 7 × 4 = 28 bytes.
    /// </summary>
    public struct FwErrorData
    {
        public const int Size = 28;

        [MarshalAs(UnmanagedType.U4)] public uint errorId;
        [MarshalAs(UnmanagedType.U4)] public uint exception_EPC;
        [MarshalAs(UnmanagedType.U4)] public uint exception_BADVADDR;
        [MarshalAs(UnmanagedType.U4)] public uint exception_CAUSE;
        [MarshalAs(UnmanagedType.U4)] public uint exception_STATUS;
        [MarshalAs(UnmanagedType.U4)] public uint exception_LAST_RA;
        [MarshalAs(UnmanagedType.U4)] public uint fwRetryCounter;

        public byte[] Serialize()
        {
            // Every four-byte slot from 0 to 27 is written below.
            byte[] b = new byte[Size];
            ByteConverter.CopyBytes(errorId, b, 0);
            ByteConverter.CopyBytes(exception_EPC, b, 4);
            ByteConverter.CopyBytes(exception_BADVADDR, b, 8);
            ByteConverter.CopyBytes(exception_CAUSE, b, 12);
            ByteConverter.CopyBytes(exception_STATUS, b, 16);
            ByteConverter.CopyBytes(exception_LAST_RA, b, 20);
            ByteConverter.CopyBytes(fwRetryCounter, b, 24);
            return b;
        }

        /// <summary>
        /// Reads the same seven offsets. The array must hold at least 28 bytes, and any trailing
        /// bytes are ignored.
        /// </summary>
        public void Deserialize(byte[] bytes)
        {
            errorId = ByteConverter.ToUInt32(bytes, 0);
            exception_EPC = ByteConverter.ToUInt32(bytes, 4);
            exception_BADVADDR = ByteConverter.ToUInt32(bytes, 8);
            exception_CAUSE = ByteConverter.ToUInt32(bytes, 12);
            exception_STATUS = ByteConverter.ToUInt32(bytes, 16);
            exception_LAST_RA = ByteConverter.ToUInt32(bytes, 20);
            fwRetryCounter = ByteConverter.ToUInt32(bytes, 24);
        }
    }
}
