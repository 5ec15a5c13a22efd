/*
 * Converts fixed-layout register, version, settings and SPI/I2C configuration records to byte
 * arrays at hard-coded offsets and back, and defines message classes that each wrap one
 * libvalens_aphy native call. Message classes with parameters write them into a payload in a fixed
 * order, and DeserializePayload reads them back in that same order to rebuild the fields.
 * InvokeFunction then runs the native call with those fields and stores the result through the
 * base ReturnValue. When CommunicationOptions.APhySdkFunctionsLoggingEnabled is set, a request
 * entry is logged before the call and a response entry after it. The response entry therefore
 * shows values the native code changed through ref parameters or buffers. Handle-based messages
 * keep their native pointer in the base Handle property under a per-message name.
 */
using System.Runtime.InteropServices;
using System.Collections.Generic;
using Privito.Common;
using Privito.Common.Bytes;
using System;
#pragma warning disable IDE0060

namespace Privito.Communication.APhy;

/// <summary>
/// Wire form of a register triple: address at offset 0, mask at 4 and value at 8. Each is a 4-byte
/// uint written and read through ByteConverter, for 12 bytes in all.
/// </summary>
public struct RegInfo
{
    /// <summary>
    /// Must equal the sum of the field widths (3 × 4). Serialize allocates exactly this many bytes,
    /// so adding a field means raising Size and placing the new field after offset 8.
    /// </summary>
    public const int Size = 12;

    public uint address;
    public uint mask;
    public uint value;

    /// <summary>
    /// Returns a new 12-byte array on each call and leaves the struct unchanged.
    /// </summary>
    public byte[] Serialize()
    {
        byte[] bytes = new byte[RegInfo.Size];
        ByteConverter.CopyBytes(this.address, bytes, (int)0);
        ByteConverter.CopyBytes(this.mask, bytes, (int)4);
        ByteConverter.CopyBytes(this.value, bytes, (int)8);
        return bytes;
    }

    /// <summary>
    /// Overwrites all three fields from fixed offsets, so the array needs at least 12 bytes; bytes
    /// past index 11 are ignored.
    /// </summary>
    public void Deserialize(byte[] bytes)
    {
        this.address = ByteConverter.ToUInt32(bytes, (int)0);
        this.mask = ByteConverter.ToUInt32(bytes, (int)4);
        this.value = ByteConverter.ToUInt32(bytes, (int)8);
    }
}
/// <summary>
/// Three one-byte version parts in declaration order with major at index 0, so version 2.5.1
/// serializes to {2, 5, 1}.
/// </summary>
public struct VersionInfo
{
    public const int Size = 3;

    public byte major;
    public byte minor;
    public byte patch;

    public byte[] Serialize()
    {
        byte[] bytes = new byte[3] {
                    this.major,
                    this.minor,
                    this.patch
                };
        return bytes;
    }

    /// <summary>
    /// Reads only indices 0 to 2. A 2-byte array sets major and minor and then throws
    /// IndexOutOfRangeException on patch.
    /// </summary>
    public void Deserialize(byte[] bytes)
    {
        this.major = bytes[0];
        this.minor = bytes[1];
        this.patch = bytes[2];
    }
}
/// <summary>
/// Holds one 4-byte uint at offset 0. Size and the array length in Serialize are both 4 and must
/// change together.
/// </summary>
public struct APhySettings
{
    public const int Size = 4;

    public uint devResponseTimeoutMs;

    public byte[] Serialize()
    {
        byte[] bytes = new byte[4];
        ByteConverter.CopyBytes(this.devResponseTimeoutMs, bytes, (int)0);
        return bytes;
    }

    public void Deserialize(byte[] bytes)
    {
        this.devResponseTimeoutMs = ByteConverter.ToUInt32(bytes, (int)0);
    }
}
/// <summary>
/// Two-byte record: byte 0 carries setData as 0 or 1, and byte 1 carries localSlave unchanged.
/// </summary>
public struct SpiDiscreteRemConf
{
    public const int Size = 2;

    /// <summary>
    /// Marshals the bool as a single byte when the struct crosses into native code, matching the
    /// one-byte form Serialize writes.
    /// </summary>
    [MarshalAs(UnmanagedType.I1)]
    public bool setData;
    public byte localSlave;

    public byte[] Serialize()
    {
        byte[] bytes = new byte[2] {
                    Convert.ToByte(this.setData),
                    this.localSlave
                };
        return bytes;
    }

    /// <summary>
    /// Convert.ToBoolean maps any nonzero byte to true, so 0x02 reads back as true and serializes
    /// again as 0x01.
    /// </summary>
    public void Deserialize(byte[] bytes)
    {
        this.setData = Convert.ToBoolean(bytes[0]);
        this.localSlave = bytes[1];
    }
}
/// <summary>
/// 13-byte record: the setData flag at byte 0, then six 2-byte signed values packed with no padding
/// at offsets 1, 3, 5, 7, 9 and 11.
/// </summary>
public struct SpiGpioConf
{
    /// <summary>
    /// 1 flag byte plus 6 × 2 bytes. The last field, gpioIT, starts at 1 + 5 × 2 = 11 and ends
    /// exactly at 13.
    /// </summary>
    public const int Size = 13;

    [MarshalAs(UnmanagedType.I1)]
    public bool setData;
    /// <summary>
    /// Signed shorts, so a negative value survives the round trip through ToInt16.
    /// </summary>
    public short gpioCS0;
    public short gpioCS1;
    public short gpioCS2;
    public short gpioCS3;
    public short gpioRDR;
    public short gpioIT;

    public byte[] Serialize()
    {
        // Values are written back to back with no alignment; the odd offsets come from the single
        // flag byte at index 0.
        byte[] bytes = new byte[SpiGpioConf.Size];
        bytes[0] = Convert.ToByte(this.setData);
        ByteConverter.CopyBytes(this.gpioCS0, bytes, (int)1);
        ByteConverter.CopyBytes(this.gpioCS1, bytes, (int)3);
        ByteConverter.CopyBytes(this.gpioCS2, bytes, (int)5);
        ByteConverter.CopyBytes(this.gpioCS3, bytes, (int)7);
        ByteConverter.CopyBytes(this.gpioRDR, bytes, (int)9);
        ByteConverter.CopyBytes(this.gpioIT, bytes, (int)11);
        return bytes;
    }

    /// <summary>
    /// Reads each short from the same offset Serialize used. Changing the offset on one side alone
    /// shifts every later field.
    /// </summary>
    public void Deserialize(byte[] bytes)
    {
        this.setData = Convert.ToBoolean(bytes[0]);
        this.gpioCS0 = ByteConverter.ToInt16(bytes, (int)1);
        this.gpioCS1 = ByteConverter.ToInt16(bytes, (int)3);
        this.gpioCS2 = ByteConverter.ToInt16(bytes, (int)5);
        this.gpioCS3 = ByteConverter.ToInt16(bytes, (int)7);
        this.gpioRDR = ByteConverter.ToInt16(bytes, (int)9);
        this.gpioIT = ByteConverter.ToInt16(bytes, (int)11);
    }
}
/// <summary>
/// 121-byte record: the setData flag at byte 0, then ten groups (mosi, miso, sck, csn, cs0 to cs3,
/// rdr, it). Each group holds base, off and val at 4 bytes each.
/// </summary>
public struct SpiPinmuxConf
{
    /// <summary>
    /// 1 + 10 groups × 3 fields × 4 bytes = 121.
    /// </summary>
    public const int Size = 121;

    [MarshalAs(UnmanagedType.I1)]
    public bool setData;
    /// <summary>
    /// Group k in declaration order (mosi = 0) starts at 1 + 12k, with off 4 bytes later and val 8
    /// bytes later. For it, k = 9 gives 109, 113 and 117, ending at 121.
    /// </summary>
    public uint pinmux_mosi_base;
    public uint pinmux_mosi_off;
    /// <summary>
    /// Each val field is a signed int read with ToInt32, while base and off are unsigned and read
    /// with ToUInt32. The widths match; only the sign interpretation differs.
    /// </summary>
    public int pinmux_mosi_val;
    public uint pinmux_miso_base;
    public uint pinmux_miso_off;
    public int pinmux_miso_val;
    public uint pinmux_sck_base;
    public uint pinmux_sck_off;
    public int pinmux_sck_val;
    public uint pinmux_csn_base;
    public uint pinmux_csn_off;
    public int pinmux_csn_val;
    public uint pinmux_cs0_base;
    public uint pinmux_cs0_off;
    public int pinmux_cs0_val;
    public uint pinmux_cs1_base;
    public uint pinmux_cs1_off;
    public int pinmux_cs1_val;
    public uint pinmux_cs2_base;
    public uint pinmux_cs2_off;
    public int pinmux_cs2_val;
    public uint pinmux_cs3_base;
    public uint pinmux_cs3_off;
    public int pinmux_cs3_val;
    public uint pinmux_rdr_base;
    public uint pinmux_rdr_off;
    public int pinmux_rdr_val;
    public uint pinmux_it_base;
    public uint pinmux_it_off;
    public int pinmux_it_val;

    /// <summary>
    /// Writes fields in declaration order at the 1 + 12k offsets. Reordering fields here without
    /// the same change in Deserialize breaks the round trip.
    /// </summary>
    public byte[] Serialize()
    {
        byte[] bytes = new byte[SpiPinmuxConf.Size];
        bytes[0] = Convert.ToByte(this.setData);
        ByteConverter.CopyBytes(this.pinmux_mosi_base, bytes, (int)1);
        ByteConverter.CopyBytes(this.pinmux_mosi_off, bytes, (int)5);
        ByteConverter.CopyBytes(this.pinmux_mosi_val, bytes, (int)9);
        ByteConverter.CopyBytes(this.pinmux_miso_base, bytes, (int)13);
        ByteConverter.CopyBytes(this.pinmux_miso_off, bytes, (int)17);
        ByteConverter.CopyBytes(this.pinmux_miso_val, bytes, (int)21);
        ByteConverter.CopyBytes(this.pinmux_sck_base, bytes, (int)25);
        ByteConverter.CopyBytes(this.pinmux_sck_off, bytes, (int)29);
        ByteConverter.CopyBytes(this.pinmux_sck_val, bytes, (int)33);
        ByteConverter.CopyBytes(this.pinmux_csn_base, bytes, (int)37);
        ByteConverter.CopyBytes(this.pinmux_csn_off, bytes, (int)41);
        ByteConverter.CopyBytes(this.pinmux_csn_val, bytes, (int)45);
        ByteConverter.CopyBytes(this.pinmux_cs0_base, bytes, (int)49);
        ByteConverter.CopyBytes(this.pinmux_cs0_off, bytes, (int)53);
        ByteConverter.CopyBytes(this.pinmux_cs0_val, bytes, (int)57);
        ByteConverter.CopyBytes(this.pinmux_cs1_base, bytes, (int)61);
        ByteConverter.CopyBytes(this.pinmux_cs1_off, bytes, (int)65);
        ByteConverter.CopyBytes(this.pinmux_cs1_val, bytes, (int)69);
        ByteConverter.CopyBytes(this.pinmux_cs2_base, bytes, (int)73);
        ByteConverter.CopyBytes(this.pinmux_cs2_off, bytes, (int)77);
        ByteConverter.CopyBytes(this.pinmux_cs2_val, bytes, (int)81);
        ByteConverter.CopyBytes(this.pinmux_cs3_base, bytes, (int)85);
        ByteConverter.CopyBytes(this.pinmux_cs3_off, bytes, (int)89);
        ByteConverter.CopyBytes(this.pinmux_cs3_val, bytes, (int)93);
        ByteConverter.CopyBytes(this.pinmux_rdr_base, bytes, (int)97);
        ByteConverter.CopyBytes(this.pinmux_rdr_off, bytes, (int)101);
        ByteConverter.CopyBytes(this.pinmux_rdr_val, bytes, (int)105);
        ByteConverter.CopyBytes(this.pinmux_it_base, bytes, (int)109);
        ByteConverter.CopyBytes(this.pinmux_it_off, bytes, (int)113);
        ByteConverter.CopyBytes(this.pinmux_it_val, bytes, (int)117);
        return bytes;
    }

    /// <summary>
    /// Needs at least 121 bytes and mirrors Serialize offset for offset.
    /// </summary>
    public void Deserialize(byte[] bytes)
    {
        this.setData = Convert.ToBoolean(bytes[0]);
        this.pinmux_mosi_base = ByteConverter.ToUInt32(bytes, (int)1);
        this.pinmux_mosi_off = ByteConverter.ToUInt32(bytes, (int)5);
        this.pinmux_mosi_val = ByteConverter.ToInt32(bytes, (int)9);
        this.pinmux_miso_base = ByteConverter.ToUInt32(bytes, (int)13);
        this.pinmux_miso_off = ByteConverter.ToUInt32(bytes, (int)17);
        this.pinmux_miso_val = ByteConverter.ToInt32(bytes, (int)21);
        this.pinmux_sck_base = ByteConverter.ToUInt32(bytes, (int)25);
        this.pinmux_sck_off = ByteConverter.ToUInt32(bytes, (int)29);
        this.pinmux_sck_val = ByteConverter.ToInt32(bytes, (int)33);
        this.pinmux_csn_base = ByteConverter.ToUInt32(bytes, (int)37);
        this.pinmux_csn_off = ByteConverter.ToUInt32(bytes, (int)41);
        this.pinmux_csn_val = ByteConverter.ToInt32(bytes, (int)45);
        this.pinmux_cs0_base = ByteConverter.ToUInt32(bytes, (int)49);
        this.pinmux_cs0_off = ByteConverter.ToUInt32(bytes, (int)53);
        this.pinmux_cs0_val = ByteConverter.ToInt32(bytes, (int)57);
        this.pinmux_cs1_base = ByteConverter.ToUInt32(bytes, (int)61);
        this.pinmux_cs1_off = ByteConverter.ToUInt32(bytes, (int)65);
        this.pinmux_cs1_val = ByteConverter.ToInt32(bytes, (int)69);
        this.pinmux_cs2_base = ByteConverter.ToUInt32(bytes, (int)73);
        this.pinmux_cs2_off = ByteConverter.ToUInt32(bytes, (int)77);
        this.pinmux_cs2_val = ByteConverter.ToInt32(bytes, (int)81);
        this.pinmux_cs3_base = ByteConverter.ToUInt32(bytes, (int)85);
        this.pinmux_cs3_off = ByteConverter.ToUInt32(bytes, (int)89);
        this.pinmux_cs3_val = ByteConverter.ToInt32(bytes, (int)93);
        this.pinmux_rdr_base = ByteConverter.ToUInt32(bytes, (int)97);
        this.pinmux_rdr_off = ByteConverter.ToUInt32(bytes, (int)101);
        this.pinmux_rdr_val = ByteConverter.ToInt32(bytes, (int)105);
        this.pinmux_it_base = ByteConverter.ToUInt32(bytes, (int)109);
        this.pinmux_it_off = ByteConverter.ToUInt32(bytes, (int)113);
        this.pinmux_it_val = ByteConverter.ToInt32(bytes, (int)117);
    }
}
/// <summary>
/// 8-byte pair with address at offset 0 and value at 4; unlike RegInfo it has no mask field.
/// </summary>
public struct I2cRegInfo
{
    public const int Size = 8;

    public uint address;
    public uint value;

    public byte[] Serialize()
    {
        byte[] bytes = new byte[8];
        ByteConverter.CopyBytes(this.address, bytes, (int)0);
        ByteConverter.CopyBytes(this.value, bytes, (int)4);
        return bytes;
    }

    public void Deserialize(byte[] bytes)
    {
        this.address = ByteConverter.ToUInt32(bytes, (int)0);
        this.value = ByteConverter.ToUInt32(bytes, (int)4);
    }
}
public class privito_aphy_init : APhySdkMessage
{
    public bool nonBlockingAppTransportMode;

    public override string FunctionName { get { return "privito_aphy_init"; } }
    public override Type ReturnType { get { return typeof(bool); } }
    /// <summary>
    /// Typed view over the base ReturnValue. The getter casts ReturnValue to bool, so it relies on
    /// a bool having been stored first, as InvokeFunction does.
    /// </summary>
    public bool @return { get { return (bool)ReturnValue; } set { ReturnValue = value; } }

    /// <summary>
    /// Writes the single parameter as a bool. DeserializePayload reads it back with the same type,
    /// so both sides agree on the payload layout.
    /// </summary>
    protected override void SerializePayload(List<byte> bytes)
    {
        SerializeValue(bytes, typeof(bool), this.nonBlockingAppTransportMode);
    }
    protected override void DeserializePayload(ByteReader reader)
    {
        this.nonBlockingAppTransportMode = (bool)DeserializeValue(reader, typeof(bool));
    }

    /// <summary>
    /// Calls the native function with the current field value and stores the result. The two log
    /// blocks each check the option, so no log entry is built when logging is off.
    /// </summary>
    public override void InvokeFunction()
    {
        if (CommunicationOptions.APhySdkFunctionsLoggingEnabled) { var logMessage = CreateRequestLogMessageStatic(this.nonBlockingAppTransportMode); Logs.Default.Info(logMessage); }
        this.@return = libvalens_aphy.privito_aphy_init(this.nonBlockingAppTransportMode);
        if (CommunicationOptions.APhySdkFunctionsLoggingEnabled) { var logMessage = CreateResponseLogMessageStatic(this.@return, this.nonBlockingAppTransportMode); Logs.Default.Info(logMessage); }
    }

    /// <summary>
    /// Instance form of the request entry, built from the fields. The static variants take the same
    /// values as arguments and are the ones InvokeFunction uses.
    /// </summary>
    public override APhySdkRequestLogMessage CreateRequestLogMessage()
    {
        APhySdkRequestLogMessage msg = new APhySdkRequestLogMessage("privito_aphy_init");
        msg.AddItem("nonBlockingAppTransportMode", this.nonBlockingAppTransportMode.ToString());
        return msg;
    }

    /// <summary>
    /// Lists return first, then the parameters in declaration order, matching the item order of the
    /// static response builder.
    /// </summary>
    public override APhySdkResponseLogMessage CreateResponseLogMessage()
    {
        APhySdkResponseLogMessage msg = new APhySdkResponseLogMessage("privito_aphy_init");
        msg.AddItem("return", this.@return.ToString());
        msg.AddItem("nonBlockingAppTransportMode", this.nonBlockingAppTransportMode.ToString());
        return msg;
    }

    /// <summary>
    /// Being static, it lets code holding only the argument values log a call in the same format
    /// without a message object.
    /// </summary>
    public static APhySdkRequestLogMessage CreateRequestLogMessageStatic(bool nonBlockingAppTransportMode)
    {
        APhySdkRequestLogMessage msg = new APhySdkRequestLogMessage("privito_aphy_init");
        msg.AddItem("nonBlockingAppTransportMode", nonBlockingAppTransportMode.ToString());
        return msg;
    }

    public static APhySdkResponseLogMessage CreateResponseLogMessageStatic(bool @return, bool nonBlockingAppTransportMode)
    {
        APhySdkResponseLogMessage msg = new APhySdkResponseLogMessage("privito_aphy_init");
        msg.AddItem("return", @return.ToString());
        msg.AddItem("nonBlockingAppTransportMode", nonBlockingAppTransportMode.ToString());
        return msg;
    }
}
/// <summary>
/// Declares no payload overrides, so no parameters are serialized; the native teardown result is a
/// bool.
/// </summary>
public class privito_aphy_destroy : APhySdkMessage
{

    public override string FunctionName { get { return "privito_aphy_destroy"; } }
    public override Type ReturnType { get { return typeof(bool); } }
    public bool @return { get { return (bool)ReturnValue; } set { ReturnValue = value; } }

    /// <summary>
    /// Follows the same log, call, log pattern as the init message, with an empty request entry.
    /// </summary>
    public override void InvokeFunction()
    {
        if (CommunicationOptions.APhySdkFunctionsLoggingEnabled) { var logMessage = CreateRequestLogMessageStatic(); Logs.Default.Info(logMessage); }
        this.@return = libvalens_aphy.privito_aphy_destroy();
        if (CommunicationOptions.APhySdkFunctionsLoggingEnabled) { var logMessage = CreateResponseLogMessageStatic(this.@return); Logs.Default.Info(logMessage); }
    }

    public override APhySdkRequestLogMessage CreateRequestLogMessage()
    {
        APhySdkRequestLogMessage msg = new APhySdkRequestLogMessage("privito_aphy_destroy");
        return msg;
    }

    /// <summary>
    /// The response entry holds only the return value, since the call takes no parameters.
    /// </summary>
    public override APhySdkResponseLogMessage CreateResponseLogMessage()
    {
        APhySdkResponseLogMessage msg = new APhySdkResponseLogMessage("privito_aphy_destroy");
        msg.AddItem("return", this.@return.ToString());
        return msg;
    }

    public static APhySdkRequestLogMessage CreateRequestLogMessageStatic()
    {
        APhySdkRequestLogMessage msg = new APhySdkRequestLogMessage("privito_aphy_destroy");
        return msg;
    }

    public static APhySdkResponseLogMessage CreateResponseLogMessageStatic(bool @return)
    {
        APhySdkResponseLogMessage msg = new APhySdkResponseLogMessage("privito_aphy_destroy");
        msg.AddItem("return", @return.ToString());
        return msg;
    }
}
/// <summary>
/// Requests an I2C adapter from the native layer by device name and rate and returns it as an
/// IntPtr. pStatus is both sent in the payload and passed by reference to the call.
/// </summary>
public class i2c_get_or_create_adapter : APhySdkMessage
{
    public string devName;
    public ushort i2cBaudrateKHz;
    /// <summary>
    /// Passed by ref, so after InvokeFunction it holds whatever status the native call wrote. The
    /// response log shows that value, not the one sent.
    /// </summary>
    public NativeStatusEnum pStatus;

    public override string FunctionName { get { return "i2c_get_or_create_adapter"; } }
    public override Type ReturnType { get { return typeof(IntPtr); } }
    public IntPtr @return { get { return (IntPtr)ReturnValue; } set { ReturnValue = value; } }

    /// <summary>
    /// Order is devName, i2cBaudrateKHz, pStatus, and DeserializePayload reads in the same order.
    /// Changing one side alone misreads every later field.
    /// </summary>
    protected override void SerializePayload(List<byte> bytes)
    {
        SerializeValue(bytes, typeof(string), this.devName);
        SerializeValue(bytes, typeof(ushort), this.i2cBaudrateKHz);
        SerializeValue(bytes, typeof(NativeStatusEnum), this.pStatus);
    }
    protected override void DeserializePayload(ByteReader reader)
    {
        this.devName = (string)DeserializeValue(reader, typeof(string));
        this.i2cBaudrateKHz = (ushort)DeserializeValue(reader, typeof(ushort));
        this.pStatus = (NativeStatusEnum)DeserializeValue(reader, typeof(NativeStatusEnum));
    }

    /// <summary>
    /// The request log runs before the call and the response log after it. The two pStatus entries
    /// can therefore differ when the call writes a new status.
    /// </summary>
    public override void InvokeFunction()
    {
        if (CommunicationOptions.APhySdkFunctionsLoggingEnabled) { var logMessage = CreateRequestLogMessageStatic(this.devName, this.i2cBaudrateKHz, ref this.pStatus); Logs.Default.Info(logMessage); }
        this.@return = libvalens_aphy.i2c_get_or_create_adapter(this.devName, this.i2cBaudrateKHz, ref this.pStatus);
        if (CommunicationOptions.APhySdkFunctionsLoggingEnabled) { var logMessage = CreateResponseLogMessageStatic(this.@return, this.devName, this.i2cBaudrateKHz, ref this.pStatus); Logs.Default.Info(logMessage); }
    }

    public override APhySdkRequestLogMessage CreateRequestLogMessage()
    {
        APhySdkRequestLogMessage msg = new APhySdkRequestLogMessage("i2c_get_or_create_adapter");
        // A null devName is logged as the word null, and any other value in double quotes. An
        // empty name therefore shows as "" and stays distinct from null.
        msg.AddItem("devName", this.devName is null ? "null" : "\"" + this.devName + "\"");
        // Formatted as four hex digits, so 400 prints as 0x0190.
        msg.AddItem("i2cBaudrateKHz", $"0x{this.i2cBaudrateKHz:X4}");
        msg.AddItem("pStatus", this.pStatus.ToString());
        return msg;
    }

    public override APhySdkResponseLogMessage CreateResponseLogMessage()
    {
        APhySdkResponseLogMessage msg = new APhySdkResponseLogMessage("i2c_get_or_create_adapter");
        msg.AddItem("return", this.@return.ToString());
        msg.AddItem("devName", this.devName is null ? "null" : "\"" + this.devName + "\"");
        msg.AddItem("i2cBaudrateKHz", $"0x{this.i2cBaudrateKHz:X4}");
        msg.AddItem("pStatus", this.pStatus.ToString());
        return msg;
    }

    /// <summary>
    /// Takes pStatus by ref to match the native signature, but only reads it.
    /// </summary>
    public static APhySdkRequestLogMessage CreateRequestLogMessageStatic(string devName, ushort i2cBaudrateKHz, ref NativeStatusEnum pStatus)
    {
        APhySdkRequestLogMessage msg = new APhySdkRequestLogMessage("i2c_get_or_create_adapter");
        msg.AddItem("devName", devName is null ? "null" : "\"" + devName + "\"");
        msg.AddItem("i2cBaudrateKHz", $"0x{i2cBaudrateKHz:X4}");
        msg.AddItem("pStatus", pStatus.ToString());
        return msg;
    }

    /// <summary>
    /// The IntPtr return is logged through ToString, which gives its decimal value.
    /// </summary>
    public static APhySdkResponseLogMessage CreateResponseLogMessageStatic(IntPtr @return, string devName, ushort i2cBaudrateKHz, ref NativeStatusEnum pStatus)
    {
        APhySdkResponseLogMessage msg = new APhySdkResponseLogMessage("i2c_get_or_create_adapter");
        msg.AddItem("return", @return.ToString());
        msg.AddItem("devName", devName is null ? "null" : "\"" + devName + "\"");
        msg.AddItem("i2cBaudrateKHz", $"0x{i2cBaudrateKHz:X4}");
        msg.AddItem("pStatus", pStatus.ToString());
        return msg;
    }
}
/// <summary>
/// Releases an adapter by its native handle. The handle is stored in the shared base Handle
/// reachable through the handle interfaces, and it is the message's only payload.
/// </summary>
public class i2c_destroy_adapter : APhySdkAcmpMessage, II2cHandleMessage, IHandleMessage
{
    public override string FunctionName { get { return "i2c_destroy_adapter"; } }
    public override Type ReturnType { get { return typeof(NativeStatusEnum); } }
    public NativeStatusEnum @return { get { return (NativeStatusEnum)ReturnValue; } set { ReturnValue = value; } }
    /// <summary>
    /// Alias for the base Handle, so setting handle here and setting it through the handle
    /// interfaces change the same value.
    /// </summary>
    public IntPtr handle { get { return Handle; } set { Handle = value; } }

    protected override void SerializePayload(List<byte> bytes)
    {
        SerializeValue(bytes, typeof(IntPtr), this.handle);
    }
    protected override void DeserializePayload(ByteReader reader)
    {
        this.handle = (IntPtr)DeserializeValue(reader, typeof(IntPtr));
    }

    /// <summary>
    /// Returns the native status enum rather than a bool; logging follows the same before-and-after
    /// pattern as the other messages.
    /// </summary>
    public override void InvokeFunction()
    {
        if (CommunicationOptions.APhySdkFunctionsLoggingEnabled) { var logMessage = CreateRequestLogMessageStatic(this.handle); Logs.Default.Info(logMessage); }
        this.@return = libvalens_aphy.i2c_destroy_adapter(this.handle);
        if (CommunicationOptions.APhySdkFunctionsLoggingEnabled) { var logMessage = CreateResponseLogMessageStatic(this.@return, this.handle); Logs.Default.Info(logMessage); }
    }

    public override APhySdkRequestLogMessage CreateRequestLogMessage()
    {
        APhySdkRequestLogMessage msg = new APhySdkRequestLogMessage("i2c_destroy_adapter");
        msg.AddItem("handle", this.handle.ToString());
        return msg;
    }

    public override APhySdkResponseLogMessage CreateResponseLogMessage()
    {
        APhySdkResponseLogMessage msg = new APhySdkResponseLogMessage("i2c_destroy_adapter");
        msg.AddItem("return", this.@return.ToString());
        msg.AddItem("handle", this.handle.ToString());
        return msg;
    }

    public static APhySdkRequestLogMessage CreateRequestLogMessageStatic(IntPtr handle)
    {
        APhySdkRequestLogMessage msg = new APhySdkRequestLogMessage("i2c_destroy_adapter");
        msg.AddItem("handle", handle.ToString());
        return msg;
    }

    public static APhySdkResponseLogMessage CreateResponseLogMessageStatic(NativeStatusEnum @return, IntPtr handle)
    {
        APhySdkResponseLogMessage msg = new APhySdkResponseLogMessage("i2c_destroy_adapter");
        msg.AddItem("return", @return.ToString());
        msg.AddItem("handle", handle.ToString());
        return msg;
    }
}
/// <summary>
/// Reads readDataLen bytes from addr through the adapter in pAdapter into pReadBytesArray. The
/// buffer is written to and read from the payload like the other fields.
/// </summary>
public class i2c_adapter_read : APhySdkAcmpMessage, II2cHandleMessage, IHandleMessage
{
    public byte addr;
    /// <summary>
    /// InvokeFunction grows this buffer to readDataLen when needed. It may also be longer than
    /// readDataLen.
    /// </summary>
    public byte[] pReadBytesArray;
    /// <summary>
    /// A ushort, so one read asks for at most 65535 bytes.
    /// </summary>
    public ushort readDataLen;

    public override string FunctionName { get { return "i2c_adapter_read"; } }
    public override Type ReturnType { get { return typeof(NativeStatusEnum); } }
    public NativeStatusEnum @return { get { return (NativeStatusEnum)ReturnValue; } set { ReturnValue = value; } }
    /// <summary>
    /// Alias for the base Handle under the native parameter name.
    /// </summary>
    public IntPtr pAdapter { get { return Handle; } set { Handle = value; } }

    /// <summary>
    /// Order is adapter, address, buffer, length, and the buffer goes out with its current
    /// contents. DeserializePayload must keep the same order.
    /// </summary>
    protected override void SerializePayload(List<byte> bytes)
    {
        SerializeValue(bytes, typeof(IntPtr), this.pAdapter);
        SerializeValue(bytes, typeof(byte), this.addr);
        SerializeValue(bytes, typeof(byte[]), this.pReadBytesArray);
        SerializeValue(bytes, typeof(ushort), this.readDataLen);
    }
    protected override void DeserializePayload(ByteReader reader)
    {
        this.pAdapter = (IntPtr)DeserializeValue(reader, typeof(IntPtr));
        this.addr = (byte)DeserializeValue(reader, typeof(byte));
        this.pReadBytesArray = (byte[])DeserializeValue(reader, typeof(byte[]));
        this.readDataLen = (ushort)DeserializeValue(reader, typeof(ushort));
    }

    /// <summary>
    /// The buffer must hold at least readDataLen bytes before the native call. A null or short
    /// buffer is grown with Array.Resize, which keeps existing bytes and zero-fills the rest; a
    /// longer one is left as is.
    /// </summary>
    public override void InvokeFunction()
    {
        if (this.pReadBytesArray == null || this.pReadBytesArray.Length < this.readDataLen)
        {
            // With readDataLen = 16 and a 4-byte buffer, the result is a new 16-byte array whose
            // first 4 bytes are copied. A null buffer becomes 16 zero bytes, and with readDataLen
            // = 0 it becomes an empty array, not null.
            Array.Resize(ref this.pReadBytesArray, this.readDataLen);
        }
        // The resize runs before the request log, so the logged buffer already has its final
        // length.
        if (CommunicationOptions.APhySdkFunctionsLoggingEnabled) { var logMessage = CreateRequestLogMessageStatic(this.pAdapter, this.addr, this.pReadBytesArray, this.readDataLen); Logs.Default.Info(logMessage); }
        this.@return = libvalens_aphy.i2c_adapter_read(this.pAdapter, this.addr, this.pReadBytesArray, this.readDataLen);
        // Logged after the call, so the response entry shows the buffer as it stands once the
        // native read returns.
        if (CommunicationOptions.APhySdkFunctionsLoggingEnabled) { var logMessage = CreateResponseLogMessageStatic(this.@return, this.pAdapter, this.addr, this.pReadBytesArray, this.readDataLen); Logs.Default.Info(logMessage); }
    }

    public override APhySdkRequestLogMessage CreateRequestLogMessage()
    {
        APhySdkRequestLogMessage msg = new APhySdkRequestLogMessage("i2c_adapter_read");
        msg.AddItem("pAdapter", this.pAdapter.ToString());
        // Shown as two hex digits, so 8 prints as 0x08.
        msg.AddItem("addr", $"0x{this.addr:X2}");
        msg.AddItem("pReadBytesArray", HexString.ToHex(this.pReadBytesArray, ""));
        msg.AddItem("readDataLen", $"0x{this.readDataLen:X4}");
        return msg;
    }

    public override APhySdkResponseLogMessage CreateResponseLogMessage()
    {
        APhySdkResponseLogMessage msg = new APhySdkResponseLogMessage("i2c_adapter_read");
        msg.AddItem("return", this.@return.ToString());
        msg.AddItem("pAdapter", this.pAdapter.ToString());
        msg.AddItem("addr", $"0x{this.addr:X2}");
        msg.AddItem("pReadBytesArray", HexString.ToHex(this.pReadBytesArray, ""));
        msg.AddItem("readDataLen", $"0x{this.readDataLen:X4}");
        return msg;
    }

    /// <summary>
    /// Mirrors the instance builder but uses its arguments, so InvokeFunction can log the request
    /// before any result exists.
    /// </summary>
    public static APhySdkRequestLogMessage CreateRequestLogMessageStatic(IntPtr pAdapter, byte addr, byte[] pReadBytesArray, ushort readDataLen)
    {
        APhySdkRequestLogMessage msg = new APhySdkRequestLogMessage("i2c_adapter_read");
        msg.AddItem("pAdapter", pAdapter.ToString());
        msg.AddItem("addr", $"0x{addr:X2}");
        msg.AddItem("pReadBytesArray", HexString.ToHex(pReadBytesArray, ""));
        msg.AddItem("readDataLen", $"0x{readDataLen:X4}");
        return msg;
    }

    public static APhySdkResponseLogMessage CreateResponseLogMessageStatic(NativeStatusEnum @return, IntPtr pAdapter, byte addr, byte[] pReadBytesArray, ushort readDataLen)
    {
        APhySdkResponseLogMessage msg = new APhySdkResponseLogMessage("i2c_adapter_read");
        msg.AddItem("return", @return.ToString());
        msg.AddItem("pAdapter", pAdapter.ToString());
        msg.AddItem("addr", $"0x{addr:X2}");
        msg.AddItem("pReadBytesArray", HexString.ToHex(pReadBytesArray, ""));
        msg.AddItem("readDataLen", $"0x{readDataLen:X4}");
        return msg;
    }
}
#pragma warning restore IDE0060
