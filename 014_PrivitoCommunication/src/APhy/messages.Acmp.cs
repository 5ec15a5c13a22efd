/*
 * Six message classes, each of which wraps one function of libvalens_aphy so that a call can be
 * carried as bytes and replayed through InvokeFunction. Each class writes its fields into a byte
 * list in a fixed order in SerializePayload and reads them back in the same order in
 * DeserializePayload. InvokeFunction passes the fields to the native function and stores any
 * result in @return, which is backed by the base ReturnValue. When
 * CommunicationOptions.APhySdkFunctionsLoggingEnabled is set, it logs a request entry before the
 * call and a response entry after it. The handle-based messages expose pAdapter or pAcmp as
 * aliases of the base Handle, and the read and write messages check the size against the buffer
 * before calling native code.
 */
#pragma warning disable
#nullable enable

using System;
using System.Collections.Generic;

namespace Privito.Communication.APhy
{
/// <summary>
/// Message for the native baud-rate query on an adapter handle. pI2cBaudrateKHz is passed by ref,
/// so after InvokeFunction the field holds whatever the native call left in it.
/// </summary>
public class i2c_get_baudrate : APhySdkAcmpMessage, II2cHandleMessage, IHandleMessage
{
	/// <summary>
	/// Serialized after the adapter handle. It is logged as four hex digits, so 400 is logged as
	/// 0x0190.
	/// </summary>
	public ushort pI2cBaudrateKHz;

		public override string FunctionName => "i2c_get_baudrate";
		public override Type ReturnType => typeof(NativeStatusEnum);
		/// <summary>
		/// Unboxes the base ReturnValue. If ReturnValue holds null, the cast throws despite the
		/// null-forgiving operator, so read this only after InvokeFunction or after deserialization
		/// has set it.
		/// </summary>
		public NativeStatusEnum @return
		{
			get => (NativeStatusEnum)ReturnValue!;
			set => ReturnValue = value;
		}
		/// <summary>
		/// Alias of the base Handle, so setting pAdapter or Handle changes both, and the handle is
		/// what SerializePayload writes first.
		/// </summary>
		public IntPtr pAdapter
		{
			get => Handle;
			set => Handle = value;
		}
		/// <summary>
		/// Order is handle, then baud rate; DeserializePayload reads in the same order, and
		/// changing one without the other misaligns every following field.
		/// </summary>
		protected override void SerializePayload(List<byte> bytes)
		{
			SerializeValue(bytes, typeof(IntPtr), pAdapter);
			SerializeValue(bytes, typeof(ushort), pI2cBaudrateKHz);
		}
		protected override void DeserializePayload(Common.Bytes.ByteReader reader)
		{
			pAdapter = (IntPtr)DeserializeValue(reader, typeof(IntPtr))!;
			pI2cBaudrateKHz = (ushort)DeserializeValue(reader, typeof(ushort))!;
		}
		public override void InvokeFunction()
		{
			// The logging flag is tested separately before and after the call, so the request
			// entry shows the baud rate before the native call may overwrite it through ref, and
			// the response entry shows it afterwards.
			if (CommunicationOptions.APhySdkFunctionsLoggingEnabled) { var __request_log_message = CreateRequestLogMessageStatic(pAdapter, ref pI2cBaudrateKHz); Logs.Default.Info(__request_log_message); }
			@return = libvalens_aphy.i2c_get_baudrate(pAdapter, ref pI2cBaudrateKHz);
			if (CommunicationOptions.APhySdkFunctionsLoggingEnabled) { var __response_log_message = CreateResponseLogMessageStatic(@return, pAdapter, ref pI2cBaudrateKHz); Logs.Default.Info(__response_log_message); }
		}
		/// <summary>
		/// Builds the same entries as the static variant, but from the current fields instead of
		/// from parameters.
		/// </summary>
		public override APhySdkRequestLogMessage CreateRequestLogMessage()
		{
			var log = new APhySdkRequestLogMessage("i2c_get_baudrate");
				log.AddItem("pAdapter", pAdapter.ToString()!);
				log.AddItem("pI2cBaudrateKHz", $"0x{pI2cBaudrateKHz:X4}");
			return log;
		}
		public override APhySdkResponseLogMessage CreateResponseLogMessage()
		{
			var log = new APhySdkResponseLogMessage("i2c_get_baudrate");
			log.AddItem("return", @return.ToString()!);
				log.AddItem("pAdapter", pAdapter.ToString()!);
				log.AddItem("pI2cBaudrateKHz", $"0x{pI2cBaudrateKHz:X4}");
			return log;
		}
		/// <summary>
		/// Takes the baud rate by ref but only reads it, so calling this never changes the caller's
		/// value.
		/// </summary>
		public static APhySdkRequestLogMessage CreateRequestLogMessageStatic(IntPtr pAdapter, ref ushort pI2cBaudrateKHz)
		{
			var log = new APhySdkRequestLogMessage("i2c_get_baudrate");
				log.AddItem("pAdapter", pAdapter.ToString()!);
				log.AddItem("pI2cBaudrateKHz", $"0x{pI2cBaudrateKHz:X4}");
			return log;
		}
		/// <summary>
		/// The return status is placed first, before the parameter entries, in every response entry
		/// of this file that has a return value.
		/// </summary>
		public static APhySdkResponseLogMessage CreateResponseLogMessageStatic(NativeStatusEnum @return, IntPtr pAdapter, ref ushort pI2cBaudrateKHz)
		{
			var log = new APhySdkResponseLogMessage("i2c_get_baudrate");
			log.AddItem("return", @return.ToString()!);
				log.AddItem("pAdapter", pAdapter.ToString()!);
				log.AddItem("pI2cBaudrateKHz", $"0x{pI2cBaudrateKHz:X4}");
			return log;
		}
}
public class acmp_get_or_create : APhySdkMessage
{
	/// <summary>
	/// Serialized first. Deserialization casts through string?, so a null name survives the round
	/// trip and reaches the native call as null.
	/// </summary>
	public string devName;
	public byte logAddr;
	public byte phyAddr;
	public ushort rate;
	public AcmpModeEnum mode;

		public override string FunctionName => "acmp_get_or_create";
		public override Type ReturnType => typeof(IntPtr);
		/// <summary>
		/// Unboxes ReturnValue as IntPtr. A null ReturnValue makes the cast throw.
		/// </summary>
		public IntPtr @return
		{
			get => (IntPtr)ReturnValue!;
			set => ReturnValue = value;
		}
		/// <summary>
		/// Field order is name, logical address, physical address, rate, mode, and it must match
		/// DeserializePayload exactly.
		/// </summary>
		protected override void SerializePayload(List<byte> bytes)
		{
			SerializeValue(bytes, typeof(string), devName);
			SerializeValue(bytes, typeof(byte), logAddr);
			SerializeValue(bytes, typeof(byte), phyAddr);
			SerializeValue(bytes, typeof(ushort), rate);
			SerializeValue(bytes, typeof(AcmpModeEnum), mode);
		}
		protected override void DeserializePayload(Common.Bytes.ByteReader reader)
		{
			devName = (string?)DeserializeValue(reader, typeof(string))!;
			logAddr = (byte)DeserializeValue(reader, typeof(byte))!;
			phyAddr = (byte)DeserializeValue(reader, typeof(byte))!;
			rate = (ushort)DeserializeValue(reader, typeof(ushort))!;
			mode = (AcmpModeEnum)DeserializeValue(reader, typeof(AcmpModeEnum))!;
		}
		public override void InvokeFunction()
		{
			// Request and response entries are built from the same arguments. Only the response
			// entry adds the returned handle.
			if (CommunicationOptions.APhySdkFunctionsLoggingEnabled) { var __request_log_message = CreateRequestLogMessageStatic(devName, logAddr, phyAddr, rate, mode); Logs.Default.Info(__request_log_message); }
			@return = libvalens_aphy.acmp_get_or_create(devName, logAddr, phyAddr, rate, mode);
			if (CommunicationOptions.APhySdkFunctionsLoggingEnabled) { var __response_log_message = CreateResponseLogMessageStatic(@return, devName, logAddr, phyAddr, rate, mode); Logs.Default.Info(__response_log_message); }
		}
		public override APhySdkRequestLogMessage CreateRequestLogMessage()
		{
			var log = new APhySdkRequestLogMessage("acmp_get_or_create");
				// A null name is logged as the bare word null, and a non-null one is wrapped in
				// double quotes, which tells a null name apart from an empty one.
				log.AddItem("devName", devName != null ? "\"" + devName + "\"" : "null");
				// Each address byte is logged as two hex digits, so 5 becomes 0x05. The rate below
				// is logged in decimal.
				log.AddItem("logAddr", $"0x{logAddr:X2}");
				log.AddItem("phyAddr", $"0x{phyAddr:X2}");
				log.AddItem("rate", rate.ToString()!);
				log.AddItem("mode", mode.ToString()!);
			return log;
		}
		public override APhySdkResponseLogMessage CreateResponseLogMessage()
		{
			var log = new APhySdkResponseLogMessage("acmp_get_or_create");
			log.AddItem("return", @return.ToString()!);
				log.AddItem("devName", devName != null ? "\"" + devName + "\"" : "null");
				log.AddItem("logAddr", $"0x{logAddr:X2}");
				log.AddItem("phyAddr", $"0x{phyAddr:X2}");
				log.AddItem("rate", rate.ToString()!);
				log.AddItem("mode", mode.ToString()!);
			return log;
		}
		public static APhySdkRequestLogMessage CreateRequestLogMessageStatic(string devName, byte logAddr, byte phyAddr, ushort rate, AcmpModeEnum mode)
		{
			var log = new APhySdkRequestLogMessage("acmp_get_or_create");
				log.AddItem("devName", devName != null ? "\"" + devName + "\"" : "null");
				log.AddItem("logAddr", $"0x{logAddr:X2}");
				log.AddItem("phyAddr", $"0x{phyAddr:X2}");
				log.AddItem("rate", rate.ToString()!);
				log.AddItem("mode", mode.ToString()!);
			return log;
		}
		public static APhySdkResponseLogMessage CreateResponseLogMessageStatic(IntPtr @return, string devName, byte logAddr, byte phyAddr, ushort rate, AcmpModeEnum mode)
		{
			var log = new APhySdkResponseLogMessage("acmp_get_or_create");
			log.AddItem("return", @return.ToString()!);
				log.AddItem("devName", devName != null ? "\"" + devName + "\"" : "null");
				log.AddItem("logAddr", $"0x{logAddr:X2}");
				log.AddItem("phyAddr", $"0x{phyAddr:X2}");
				log.AddItem("rate", rate.ToString()!);
				log.AddItem("mode", mode.ToString()!);
			return log;
		}
}
/// <summary>
/// Same as acmp_get_or_create but without a mode argument. Its serialized payload is therefore one
/// field shorter, and it calls the _auto native function.
/// </summary>
public class acmp_get_or_create_auto : APhySdkMessage
{
	public string devName;
	public byte logAddr;
	public byte phyAddr;
	public ushort rate;

		public override string FunctionName => "acmp_get_or_create_auto";
		public override Type ReturnType => typeof(IntPtr);
		public IntPtr @return
		{
			get => (IntPtr)ReturnValue!;
			set => ReturnValue = value;
		}
		protected override void SerializePayload(List<byte> bytes)
		{
			// Order is name, logical address, physical address, rate, and it must match
			// DeserializePayload.
			SerializeValue(bytes, typeof(string), devName);
			SerializeValue(bytes, typeof(byte), logAddr);
			SerializeValue(bytes, typeof(byte), phyAddr);
			SerializeValue(bytes, typeof(ushort), rate);
		}
		protected override void DeserializePayload(Common.Bytes.ByteReader reader)
		{
			devName = (string?)DeserializeValue(reader, typeof(string))!;
			logAddr = (byte)DeserializeValue(reader, typeof(byte))!;
			phyAddr = (byte)DeserializeValue(reader, typeof(byte))!;
			rate = (ushort)DeserializeValue(reader, typeof(ushort))!;
		}
		public override void InvokeFunction()
		{
			// Logging mirrors acmp_get_or_create, minus the mode entry.
			if (CommunicationOptions.APhySdkFunctionsLoggingEnabled) { var __request_log_message = CreateRequestLogMessageStatic(devName, logAddr, phyAddr, rate); Logs.Default.Info(__request_log_message); }
			@return = libvalens_aphy.acmp_get_or_create_auto(devName, logAddr, phyAddr, rate);
			if (CommunicationOptions.APhySdkFunctionsLoggingEnabled) { var __response_log_message = CreateResponseLogMessageStatic(@return, devName, logAddr, phyAddr, rate); Logs.Default.Info(__response_log_message); }
		}
		public override APhySdkRequestLogMessage CreateRequestLogMessage()
		{
			var log = new APhySdkRequestLogMessage("acmp_get_or_create_auto");
				log.AddItem("devName", devName != null ? "\"" + devName + "\"" : "null");
				log.AddItem("logAddr", $"0x{logAddr:X2}");
				log.AddItem("phyAddr", $"0x{phyAddr:X2}");
				log.AddItem("rate", rate.ToString()!);
			return log;
		}
		public override APhySdkResponseLogMessage CreateResponseLogMessage()
		{
			var log = new APhySdkResponseLogMessage("acmp_get_or_create_auto");
			// The returned handle is logged through IntPtr.ToString, so it appears as a decimal
			// number.
			log.AddItem("return", @return.ToString()!);
				log.AddItem("devName", devName != null ? "\"" + devName + "\"" : "null");
				log.AddItem("logAddr", $"0x{logAddr:X2}");
				log.AddItem("phyAddr", $"0x{phyAddr:X2}");
				log.AddItem("rate", rate.ToString()!);
			return log;
		}
		public static APhySdkRequestLogMessage CreateRequestLogMessageStatic(string devName, byte logAddr, byte phyAddr, ushort rate)
		{
			var log = new APhySdkRequestLogMessage("acmp_get_or_create_auto");
				log.AddItem("devName", devName != null ? "\"" + devName + "\"" : "null");
				log.AddItem("logAddr", $"0x{logAddr:X2}");
				log.AddItem("phyAddr", $"0x{phyAddr:X2}");
				log.AddItem("rate", rate.ToString()!);
			return log;
		}
		public static APhySdkResponseLogMessage CreateResponseLogMessageStatic(IntPtr @return, string devName, byte logAddr, byte phyAddr, ushort rate)
		{
			var log = new APhySdkResponseLogMessage("acmp_get_or_create_auto");
			log.AddItem("return", @return.ToString()!);
				log.AddItem("devName", devName != null ? "\"" + devName + "\"" : "null");
				log.AddItem("logAddr", $"0x{logAddr:X2}");
				log.AddItem("phyAddr", $"0x{phyAddr:X2}");
				log.AddItem("rate", rate.ToString()!);
			return log;
		}
}
public class acmp_destroy : APhySdkAcmpMessage, IAcmpHandleMessage, IHandleMessage
{
	

		public override string FunctionName => "acmp_destroy";
		/// <summary>
		/// typeof(void) tells the base that there is no return value to read.
		/// </summary>
		public override Type ReturnType => typeof(void);
		/// <summary>
		/// A new AcmpAddress is built on every read from the base logical and physical values. The
		/// instance log methods use this, whereas InvokeFunction looks the address up by handle.
		/// </summary>
		public Privito.Communication.Acmp.AcmpAddress pAcmpAddress => new Privito.Communication.Acmp.AcmpAddress(logical, physical);
		/// <summary>
		/// Alias of the base Handle. It is the only field in the payload.
		/// </summary>
		public IntPtr pAcmp
		{
			get => Handle;
			set => Handle = value;
		}
		protected override void SerializePayload(List<byte> bytes)
		{
			SerializeValue(bytes, typeof(IntPtr), pAcmp);
		}
		protected override void DeserializePayload(Common.Bytes.ByteReader reader)
		{
			pAcmp = (IntPtr)DeserializeValue(reader, typeof(IntPtr))!;
		}
		public override void InvokeFunction()
		{
			// The address is fetched with GetAcmpAddressByHandle at each log point, and the lookup
			// runs only when logging is enabled. The response lookup happens after acmp_destroy
			// has run on the same handle.
			if (CommunicationOptions.APhySdkFunctionsLoggingEnabled) { var __request_log_message = CreateRequestLogMessageStatic(libvalens_aphy.GetAcmpAddressByHandle(pAcmp), pAcmp); Logs.Default.Info(__request_log_message); }
			// Called unconditionally once any logging is done. Nothing here clears Handle
			// afterwards, so pAcmp still holds the old value.
			libvalens_aphy.acmp_destroy(pAcmp);
			if (CommunicationOptions.APhySdkFunctionsLoggingEnabled) { var __response_log_message = CreateResponseLogMessageStatic(libvalens_aphy.GetAcmpAddressByHandle(pAcmp), pAcmp); Logs.Default.Info(__response_log_message); }
		}
		public override APhySdkRequestLogMessage CreateRequestLogMessage()
		{
			var log = new APhySdkRequestLogMessage("acmp_destroy");
				log.AddItem("address", pAcmpAddress.ToString()!);
				log.AddItem("pAcmp", pAcmp.ToString()!);
			return log;
		}
		public override APhySdkResponseLogMessage CreateResponseLogMessage()
		{
			var log = new APhySdkResponseLogMessage("acmp_destroy");
				log.AddItem("address", pAcmpAddress.ToString()!);
				log.AddItem("pAcmp", pAcmp.ToString()!);
			return log;
		}
		public static APhySdkRequestLogMessage CreateRequestLogMessageStatic(Privito.Communication.Acmp.AcmpAddress pAcmpAddress, IntPtr pAcmp)
		{
			var log = new APhySdkRequestLogMessage("acmp_destroy");
				log.AddItem("address", pAcmpAddress.ToString()!);
				log.AddItem("pAcmp", pAcmp.ToString()!);
			return log;
		}
		public static APhySdkResponseLogMessage CreateResponseLogMessageStatic(Privito.Communication.Acmp.AcmpAddress pAcmpAddress, IntPtr pAcmp)
		{
			var log = new APhySdkResponseLogMessage("acmp_destroy");
				log.AddItem("address", pAcmpAddress.ToString()!);
				log.AddItem("pAcmp", pAcmp.ToString()!);
			return log;
		}
}
/// <summary>
/// Reads dataSize bytes from register regAddr of the ACMP handle into pData. The caller supplies
/// the buffer inside the message.
/// </summary>
public class acmp_read : APhySdkAcmpMessage, IAcmpHandleMessage, IHandleMessage
{
	public uint regAddr;
	public uint dataSize;
	/// <summary>
	/// Buffer that the native read writes into. It travels in the payload both ways, so a request
	/// must already carry an array at least dataSize long.
	/// </summary>
	public byte[]? pData;

		public override string FunctionName => "acmp_read";
		public override Type ReturnType => typeof(NativeStatusEnum);
		public NativeStatusEnum @return
		{
			get => (NativeStatusEnum)ReturnValue!;
			set => ReturnValue = value;
		}
		public Privito.Communication.Acmp.AcmpAddress pAcmpAddress => new Privito.Communication.Acmp.AcmpAddress(logical, physical);
		public IntPtr pAcmp
		{
			get => Handle;
			set => Handle = value;
		}
		/// <summary>
		/// Order is handle, register address, size, buffer. The buffer is serialized as a whole
		/// array, independent of dataSize.
		/// </summary>
		protected override void SerializePayload(List<byte> bytes)
		{
			SerializeValue(bytes, typeof(IntPtr), pAcmp);
			SerializeValue(bytes, typeof(uint), regAddr);
			SerializeValue(bytes, typeof(uint), dataSize);
			SerializeValue(bytes, typeof(byte[]), pData);
		}
		protected override void DeserializePayload(Common.Bytes.ByteReader reader)
		{
			pAcmp = (IntPtr)DeserializeValue(reader, typeof(IntPtr))!;
			regAddr = (uint)DeserializeValue(reader, typeof(uint))!;
			dataSize = (uint)DeserializeValue(reader, typeof(uint))!;
			// The cast goes through byte[]?, so a null buffer survives deserialization.
			pData = (byte[]?)DeserializeValue(reader, typeof(byte[]))!;
		}
		public override void InvokeFunction()
		{
			// Rejects a size larger than the buffer before any logging or native call. A null
			// buffer counts as length 0, so dataSize 8 with a 4-byte array throws, while dataSize
			// 0 with a null buffer passes and reaches the native call as null.
			if (dataSize > (uint)(pData?.Length ?? 0)) throw new ArgumentOutOfRangeException(nameof(dataSize));
			if (CommunicationOptions.APhySdkFunctionsLoggingEnabled) { var __request_log_message = CreateRequestLogMessageStatic(libvalens_aphy.GetAcmpAddressByHandle(pAcmp), pAcmp, regAddr, dataSize, pData); Logs.Default.Info(__request_log_message); }
			// The array itself is passed, so the native read fills the caller's buffer in place.
			// The response entry is built after this call and so shows the buffer contents at that
			// point.
			@return = libvalens_aphy.acmp_read(pAcmp, regAddr, dataSize, pData!);
			if (CommunicationOptions.APhySdkFunctionsLoggingEnabled) { var __response_log_message = CreateResponseLogMessageStatic(@return, libvalens_aphy.GetAcmpAddressByHandle(pAcmp), pAcmp, regAddr, dataSize, pData); Logs.Default.Info(__response_log_message); }
		}
		public override APhySdkRequestLogMessage CreateRequestLogMessage()
		{
			var log = new APhySdkRequestLogMessage("acmp_read");
				log.AddItem("address", pAcmpAddress.ToString()!);
				log.AddItem("pAcmp", pAcmp.ToString()!);
				// Register addresses are logged as eight hex digits, so 0x1A becomes 0x0000001A.
				log.AddItem("regAddr", $"0x{regAddr:X8}");
				log.AddItem("dataSize", dataSize.ToString()!);
				// ToHex receives the whole array, not a slice limited to dataSize, so a buffer
				// longer than dataSize is logged in full.
				log.AddItem("pData", Privito.Common.HexString.ToHex(pData, ""));
			return log;
		}
		public override APhySdkResponseLogMessage CreateResponseLogMessage()
		{
			var log = new APhySdkResponseLogMessage("acmp_read");
			log.AddItem("return", @return.ToString()!);
				log.AddItem("address", pAcmpAddress.ToString()!);
				log.AddItem("pAcmp", pAcmp.ToString()!);
				log.AddItem("regAddr", $"0x{regAddr:X8}");
				log.AddItem("dataSize", dataSize.ToString()!);
				log.AddItem("pData", Privito.Common.HexString.ToHex(pData, ""));
			return log;
		}
		public static APhySdkRequestLogMessage CreateRequestLogMessageStatic(Privito.Communication.Acmp.AcmpAddress pAcmpAddress, IntPtr pAcmp, uint regAddr, uint dataSize, byte[]? pData)
		{
			var log = new APhySdkRequestLogMessage("acmp_read");
				log.AddItem("address", pAcmpAddress.ToString()!);
				log.AddItem("pAcmp", pAcmp.ToString()!);
				log.AddItem("regAddr", $"0x{regAddr:X8}");
				log.AddItem("dataSize", dataSize.ToString()!);
				log.AddItem("pData", Privito.Common.HexString.ToHex(pData, ""));
			return log;
		}
		public static APhySdkResponseLogMessage CreateResponseLogMessageStatic(NativeStatusEnum @return, Privito.Communication.Acmp.AcmpAddress pAcmpAddress, IntPtr pAcmp, uint regAddr, uint dataSize, byte[]? pData)
		{
			var log = new APhySdkResponseLogMessage("acmp_read");
			log.AddItem("return", @return.ToString()!);
				log.AddItem("address", pAcmpAddress.ToString()!);
				log.AddItem("pAcmp", pAcmp.ToString()!);
				log.AddItem("regAddr", $"0x{regAddr:X8}");
				log.AddItem("dataSize", dataSize.ToString()!);
				log.AddItem("pData", Privito.Common.HexString.ToHex(pData, ""));
			return log;
		}
}
/// <summary>
/// Writes dataSize bytes from pData to register regAddr of the ACMP handle. Its layout, checks and
/// logging match acmp_read field for field.
/// </summary>
public class acmp_write : APhySdkAcmpMessage, IAcmpHandleMessage, IHandleMessage
{
	/// <summary>
	/// Register address, serialized right after the handle.
	/// </summary>
	public uint regAddr;
	/// <summary>
	/// Byte count to write. It must not exceed the pData length, as InvokeFunction checks.
	/// </summary>
	public uint dataSize;
	public byte[]? pData;

		public override string FunctionName => "acmp_write";
		public override Type ReturnType => typeof(NativeStatusEnum);
		public NativeStatusEnum @return
		{
			get => (NativeStatusEnum)ReturnValue!;
			set => ReturnValue = value;
		}
		public Privito.Communication.Acmp.AcmpAddress pAcmpAddress => new Privito.Communication.Acmp.AcmpAddress(logical, physical);
		public IntPtr pAcmp
		{
			get => Handle;
			set => Handle = value;
		}
		/// <summary>
		/// Order is handle, register address, size, buffer, and it must match DeserializePayload.
		/// </summary>
		protected override void SerializePayload(List<byte> bytes)
		{
			SerializeValue(bytes, typeof(IntPtr), pAcmp);
			SerializeValue(bytes, typeof(uint), regAddr);
			SerializeValue(bytes, typeof(uint), dataSize);
			SerializeValue(bytes, typeof(byte[]), pData);
		}
		protected override void DeserializePayload(Common.Bytes.ByteReader reader)
		{
			pAcmp = (IntPtr)DeserializeValue(reader, typeof(IntPtr))!;
			regAddr = (uint)DeserializeValue(reader, typeof(uint))!;
			dataSize = (uint)DeserializeValue(reader, typeof(uint))!;
			pData = (byte[]?)DeserializeValue(reader, typeof(byte[]))!;
		}
		public override void InvokeFunction()
		{
			// Same guard as in acmp_read. An oversize count throws ArgumentOutOfRangeException
			// before the native write, so no partial write is attempted.
			if (dataSize > (uint)(pData?.Length ?? 0)) throw new ArgumentOutOfRangeException(nameof(dataSize));
			if (CommunicationOptions.APhySdkFunctionsLoggingEnabled) { var __request_log_message = CreateRequestLogMessageStatic(libvalens_aphy.GetAcmpAddressByHandle(pAcmp), pAcmp, regAddr, dataSize, pData); Logs.Default.Info(__request_log_message); }
			// The status of the native write goes into @return, and the response entry logs it
			// first.
			@return = libvalens_aphy.acmp_write(pAcmp, regAddr, dataSize, pData!);
			if (CommunicationOptions.APhySdkFunctionsLoggingEnabled) { var __response_log_message = CreateResponseLogMessageStatic(@return, libvalens_aphy.GetAcmpAddressByHandle(pAcmp), pAcmp, regAddr, dataSize, pData); Logs.Default.Info(__response_log_message); }
		}
		public override APhySdkRequestLogMessage CreateRequestLogMessage()
		{
			var log = new APhySdkRequestLogMessage("acmp_write");
				log.AddItem("address", pAcmpAddress.ToString()!);
				log.AddItem("pAcmp", pAcmp.ToString()!);
				log.AddItem("regAddr", $"0x{regAddr:X8}");
				log.AddItem("dataSize", dataSize.ToString()!);
				// Logs the buffer being written, in full, via ToHex.
				log.AddItem("pData", Privito.Common.HexString.ToHex(pData, ""));
			return log;
		}
		public override APhySdkResponseLogMessage CreateResponseLogMessage()
		{
			var log = new APhySdkResponseLogMessage("acmp_write");
			log.AddItem("return", @return.ToString()!);
				log.AddItem("address", pAcmpAddress.ToString()!);
				log.AddItem("pAcmp", pAcmp.ToString()!);
				log.AddItem("regAddr", $"0x{regAddr:X8}");
				log.AddItem("dataSize", dataSize.ToString()!);
				log.AddItem("pData", Privito.Common.HexString.ToHex(pData, ""));
			return log;
		}
		public static APhySdkRequestLogMessage CreateRequestLogMessageStatic(Privito.Communication.Acmp.AcmpAddress pAcmpAddress, IntPtr pAcmp, uint regAddr, uint dataSize, byte[]? pData)
		{
			var log = new APhySdkRequestLogMessage("acmp_write");
				log.AddItem("address", pAcmpAddress.ToString()!);
				log.AddItem("pAcmp", pAcmp.ToString()!);
				log.AddItem("regAddr", $"0x{regAddr:X8}");
				log.AddItem("dataSize", dataSize.ToString()!);
				log.AddItem("pData", Privito.Common.HexString.ToHex(pData, ""));
			return log;
		}
		/// <summary>
		/// Static form used by InvokeFunction, which passes the address obtained by handle lookup
		/// instead of pAcmpAddress.
		/// </summary>
		public static APhySdkResponseLogMessage CreateResponseLogMessageStatic(NativeStatusEnum @return, Privito.Communication.Acmp.AcmpAddress pAcmpAddress, IntPtr pAcmp, uint regAddr, uint dataSize, byte[]? pData)
		{
			var log = new APhySdkResponseLogMessage("acmp_write");
			log.AddItem("return", @return.ToString()!);
				log.AddItem("address", pAcmpAddress.ToString()!);
				log.AddItem("pAcmp", pAcmp.ToString()!);
				log.AddItem("regAddr", $"0x{regAddr:X8}");
				log.AddItem("dataSize", dataSize.ToString()!);
				log.AddItem("pData", Privito.Common.HexString.ToHex(pData, ""));
			return log;
		}
}
}
#pragma warning restore
#pragma warning restore
