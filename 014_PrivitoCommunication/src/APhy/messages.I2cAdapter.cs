/*
 * Wraps five native I2C adapter calls as messages that can be written to bytes, rebuilt from bytes
 * and executed: a raw write, two write-then-read variants, and reading and writing an array of
 * registers. Each class keeps its call arguments in public fields. It maps the adapter pointer
 * onto the inherited Handle and the native status onto the inherited ReturnValue, and it writes
 * and reads its payload in one fixed field order. InvokeFunction logs the request when SDK
 * function logging is on, checks that each length fits its array, calls the matching
 * libvalens_aphy function and stores its status, then logs the response. Log items show addresses
 * and lengths as zero-padded hex.
 */
using System;
using System.Collections.Generic;
using Privito.Common;
using Privito.Common.Bytes;


namespace Privito.Communication.APhy
{
	/// <summary>
	/// Class for handling an as-phy sdk message of "i2c_adapter_write" type.
	/// </summary>
	public class i2c_adapter_write : APhySdkAcmpMessage,II2cHandleMessage
	{
		/// <summary>
		/// The parameterless constructor leaves addr and msgLen at 0 and pBytesArray null, so the
		/// fields must be filled, directly or through DeserializePayload, before InvokeFunction.
		/// </summary>
		public i2c_adapter_write()
		{
		}

		/// <summary>
		/// The same text names the native function called in InvokeFunction and is passed to both
		/// log message constructors; if one is renamed, all of them must change together.
		/// </summary>
		public override string FunctionName => "i2c_adapter_write";


		public override Type ReturnType => typeof(NativeStatusEnum);

		/// <summary>
		/// Holds no value of its own: it reads and writes the inherited ReturnValue, and
		/// InvokeFunction sets it from the native result.
		/// </summary>
		public NativeStatusEnum @return {
			get => (NativeStatusEnum)ReturnValue;
			set => ReturnValue = value;
		}

		/// <summary>
		/// The adapter pointer is not a separate field. It reads and writes the inherited Handle,
		/// so anything that sets Handle also changes the adapter this message targets.
		/// </summary>
		public IntPtr pAdapter {
			get => Handle;
			set => Handle = value;
		}

		/// <summary>
		/// Device address passed unchanged to the native write; it is logged as two hex digits,
		/// e.g. 80 becomes 0x50.
		/// </summary>
		public byte addr;

		/// <summary>
		/// Data to send. It may be null, which InvokeFunction treats as zero bytes available.
		/// </summary>
		public byte[] pBytesArray;

		/// <summary>
		/// Number of bytes of pBytesArray to send; it must not exceed the array length, e.g. a
		/// 4-byte array with msgLen 5 is rejected before the native call.
		/// </summary>
		public ushort msgLen;


		/// <summary>
		/// Appends the fields in the order adapter, address, data, length; DeserializePayload reads
		/// them in the same order, so changing only one side shifts every later field.
		/// </summary>
		protected override void SerializePayload( List<byte> bytes )
		{
			SerializeValue( bytes, typeof(IntPtr), pAdapter );
			SerializeValue( bytes, typeof(byte), addr );
			SerializeValue( bytes, typeof(byte[]), pBytesArray );
			SerializeValue( bytes, typeof(ushort), msgLen );
		}

		/// <summary>
		/// Mirrors SerializePayload: each value is read with the type it was written with and then
		/// cast, so order and types must match field by field.
		/// </summary>
		protected override void DeserializePayload( ByteReader reader )
		{
			pAdapter = (IntPtr)DeserializeValue( reader, typeof(IntPtr) );
			addr = (byte)DeserializeValue( reader, typeof(byte) );
			pBytesArray = (byte[])DeserializeValue( reader, typeof(byte[]) );
			msgLen = (ushort)DeserializeValue( reader, typeof(ushort) );
		}

		public override void InvokeFunction()
		{
			// The request is logged before the length check, so a call that then throws leaves a
			// request entry with no matching response entry.
			if( CommunicationOptions.APhySdkFunctionsLoggingEnabled )
			{
				APhySdkRequestLogMessage requestLogMessage = CreateRequestLogMessageStatic( pAdapter, addr, pBytesArray, msgLen );
				Logs.Default.Info( requestLogMessage );
			}

			// A null array counts as length 0, so with no data only msgLen 0 passes; e.g. an
			// 8-byte array passes with msgLen 8 and throws with 9.
			if( msgLen > ( pBytesArray?.Length ?? 0 ) )
				throw new ArgumentOutOfRangeException( nameof(msgLen) );

			// The status is stored before the response log is built, so that log carries this
			// call's result.
			@return = libvalens_aphy.i2c_adapter_write( pAdapter, addr, pBytesArray, msgLen );

			if( CommunicationOptions.APhySdkFunctionsLoggingEnabled )
			{
				// Built after the native call, so it records the status and the field values as
				// they stand once the call returns.
				APhySdkResponseLogMessage responseLogMessage = CreateResponseLogMessageStatic( @return, pAdapter, addr, pBytesArray, msgLen );
				Logs.Default.Info( responseLogMessage );
			}
		}

		/// <summary>
		/// Builds the same items as CreateRequestLogMessageStatic, but from the instance fields;
		/// the two lists are kept alike by hand.
		/// </summary>
		public override APhySdkRequestLogMessage CreateRequestLogMessage()
		{
			APhySdkRequestLogMessage requestLogMessage = new APhySdkRequestLogMessage( "i2c_adapter_write" );
			requestLogMessage.AddItem( "pAdapter", pAdapter.ToString() );
			requestLogMessage.AddItem( "addr", $"0x{addr:X2}" );
			requestLogMessage.AddItem( "pBytesArray", pBytesArray.ToHex() );
			requestLogMessage.AddItem( "msgLen", $"0x{msgLen:X4}" );
			return requestLogMessage;
		}

		/// <summary>
		/// Puts the status first, then the request items formatted the same way as in the request
		/// log.
		/// </summary>
		public override APhySdkResponseLogMessage CreateResponseLogMessage()
		{
			APhySdkResponseLogMessage responseLogMessage = new APhySdkResponseLogMessage( "i2c_adapter_write" );
			responseLogMessage.AddItem( "return", @return.ToString() );
			responseLogMessage.AddItem( "pAdapter", pAdapter.ToString() );
			responseLogMessage.AddItem( "addr", $"0x{addr:X2}" );
			responseLogMessage.AddItem( "pBytesArray", pBytesArray.ToHex() );
			responseLogMessage.AddItem( "msgLen", $"0x{msgLen:X4}" );
			return responseLogMessage;
		}

		/// <summary>
		/// Takes every value as a parameter, so it needs no filled instance; msgLen is shown as
		/// four hex digits, e.g. 16 becomes 0x0010.
		/// </summary>
		public static APhySdkRequestLogMessage CreateRequestLogMessageStatic( IntPtr pAdapter, byte addr, byte[] pBytesArray, ushort msgLen )
		{
			APhySdkRequestLogMessage requestLogMessage = new APhySdkRequestLogMessage( "i2c_adapter_write" );
			requestLogMessage.AddItem( "pAdapter", pAdapter.ToString() );
			requestLogMessage.AddItem( "addr", $"0x{addr:X2}" );
			requestLogMessage.AddItem( "pBytesArray", pBytesArray.ToHex() );
			requestLogMessage.AddItem( "msgLen", $"0x{msgLen:X4}" );
			return requestLogMessage;
		}

		/// <summary>
		/// Same items as the static request builder, with the status first, shown through the
		/// enum's ToString.
		/// </summary>
		public static APhySdkResponseLogMessage CreateResponseLogMessageStatic( NativeStatusEnum @return, IntPtr pAdapter, byte addr, byte[] pBytesArray, ushort msgLen )
		{
			APhySdkResponseLogMessage responseLogMessage = new APhySdkResponseLogMessage( "i2c_adapter_write" );
			responseLogMessage.AddItem( "return", @return.ToString() );
			responseLogMessage.AddItem( "pAdapter", pAdapter.ToString() );
			responseLogMessage.AddItem( "addr", $"0x{addr:X2}" );
			responseLogMessage.AddItem( "pBytesArray", pBytesArray.ToHex() );
			responseLogMessage.AddItem( "msgLen", $"0x{msgLen:X4}" );
			return responseLogMessage;
		}

	}

	/// <summary>
	/// Class for handling an as-phy sdk message of "i2c_adapter_write_read" type.
	/// </summary>
	public class i2c_adapter_write_read : APhySdkAcmpMessage,II2cHandleMessage
	{
		/// <summary>
		/// Leaves both arrays null and both lengths 0, which passes the checks in InvokeFunction
		/// only because both counts are zero.
		/// </summary>
		public i2c_adapter_write_read()
		{
		}

		/// <summary>
		/// Matches the native function called in InvokeFunction and the name given to the log
		/// messages.
		/// </summary>
		public override string FunctionName => "i2c_adapter_write_read";


		public override Type ReturnType => typeof(NativeStatusEnum);

		/// <summary>
		/// Backed by the inherited ReturnValue and cast to NativeStatusEnum on read.
		/// </summary>
		public NativeStatusEnum @return {
			get => (NativeStatusEnum)ReturnValue;
			set => ReturnValue = value;
		}

		/// <summary>
		/// Reads and writes the inherited Handle rather than a field of its own.
		/// </summary>
		public IntPtr pAdapter {
			get => Handle;
			set => Handle = value;
		}

		public byte addr;

		/// <summary>
		/// Bytes sent before the read. Null counts as length 0.
		/// </summary>
		public byte[] pBytesToWriteArray;

		/// <summary>
		/// Number of bytes of pBytesToWriteArray handed to the native call; it must not exceed that
		/// array's length.
		/// </summary>
		public ushort bytesToWriteLen;

		/// <summary>
		/// Buffer handed to the native call for the read part; its length is the upper bound for
		/// readDataLen.
		/// </summary>
		public byte[] pReadBytesArray;

		/// <summary>
		/// Number of bytes requested into pReadBytesArray.
		/// </summary>
		public ushort readDataLen;


		/// <summary>
		/// Writes six values, the write-side array and length first and then the read-side pair;
		/// DeserializePayload must read them in exactly this order.
		/// </summary>
		protected override void SerializePayload( List<byte> bytes )
		{
			SerializeValue( bytes, typeof(IntPtr), pAdapter );
			SerializeValue( bytes, typeof(byte), addr );
			SerializeValue( bytes, typeof(byte[]), pBytesToWriteArray );
			SerializeValue( bytes, typeof(ushort), bytesToWriteLen );
			SerializeValue( bytes, typeof(byte[]), pReadBytesArray );
			SerializeValue( bytes, typeof(ushort), readDataLen );
		}

		/// <summary>
		/// Reads back in the serialized order; swapping the two array/length pairs would silently
		/// exchange the write and read buffers.
		/// </summary>
		protected override void DeserializePayload( ByteReader reader )
		{
			pAdapter = (IntPtr)DeserializeValue( reader, typeof(IntPtr) );
			addr = (byte)DeserializeValue( reader, typeof(byte) );
			pBytesToWriteArray = (byte[])DeserializeValue( reader, typeof(byte[]) );
			bytesToWriteLen = (ushort)DeserializeValue( reader, typeof(ushort) );
			pReadBytesArray = (byte[])DeserializeValue( reader, typeof(byte[]) );
			readDataLen = (ushort)DeserializeValue( reader, typeof(ushort) );
		}

		/// <summary>
		/// Same flow as the plain write, with two length checks because two buffers are involved.
		/// </summary>
		public override void InvokeFunction()
		{
			if( CommunicationOptions.APhySdkFunctionsLoggingEnabled )
			{
				APhySdkRequestLogMessage requestLogMessage = CreateRequestLogMessageStatic( pAdapter, addr, pBytesToWriteArray, bytesToWriteLen, pReadBytesArray, readDataLen );
				Logs.Default.Info( requestLogMessage );
			}

			// The write pair is checked first, so when both lengths are too large the exception
			// names bytesToWriteLen.
			if( bytesToWriteLen > ( pBytesToWriteArray?.Length ?? 0 ) )
				throw new ArgumentOutOfRangeException( nameof(bytesToWriteLen) );
			// e.g. a null pReadBytesArray with readDataLen 2 throws here, while readDataLen 0
			// passes.
			if( readDataLen > ( pReadBytesArray?.Length ?? 0 ) )
				throw new ArgumentOutOfRangeException( nameof(readDataLen) );

			// Both arrays are passed as they are, together with their lengths, in the same
			// argument order as the fields.
			@return = libvalens_aphy.i2c_adapter_write_read( pAdapter, addr, pBytesToWriteArray, bytesToWriteLen, pReadBytesArray, readDataLen );

			if( CommunicationOptions.APhySdkFunctionsLoggingEnabled )
			{
				// Logged after the call, so pReadBytesArray appears with whatever contents it has
				// once the native function returns.
				APhySdkResponseLogMessage responseLogMessage = CreateResponseLogMessageStatic( @return, pAdapter, addr, pBytesToWriteArray, bytesToWriteLen, pReadBytesArray, readDataLen );
				Logs.Default.Info( responseLogMessage );
			}
		}

		/// <summary>
		/// Uses the instance fields; the two lengths are shown as four hex digits, e.g. 2 becomes
		/// 0x0002.
		/// </summary>
		public override APhySdkRequestLogMessage CreateRequestLogMessage()
		{
			APhySdkRequestLogMessage requestLogMessage = new APhySdkRequestLogMessage( "i2c_adapter_write_read" );
			requestLogMessage.AddItem( "pAdapter", pAdapter.ToString() );
			requestLogMessage.AddItem( "addr", $"0x{addr:X2}" );
			requestLogMessage.AddItem( "pBytesToWriteArray", pBytesToWriteArray.ToHex() );
			requestLogMessage.AddItem( "bytesToWriteLen", $"0x{bytesToWriteLen:X4}" );
			requestLogMessage.AddItem( "pReadBytesArray", pReadBytesArray.ToHex() );
			requestLogMessage.AddItem( "readDataLen", $"0x{readDataLen:X4}" );
			return requestLogMessage;
		}

		/// <summary>
		/// Status first, then the six request items in field order.
		/// </summary>
		public override APhySdkResponseLogMessage CreateResponseLogMessage()
		{
			APhySdkResponseLogMessage responseLogMessage = new APhySdkResponseLogMessage( "i2c_adapter_write_read" );
			responseLogMessage.AddItem( "return", @return.ToString() );
			responseLogMessage.AddItem( "pAdapter", pAdapter.ToString() );
			responseLogMessage.AddItem( "addr", $"0x{addr:X2}" );
			responseLogMessage.AddItem( "pBytesToWriteArray", pBytesToWriteArray.ToHex() );
			responseLogMessage.AddItem( "bytesToWriteLen", $"0x{bytesToWriteLen:X4}" );
			responseLogMessage.AddItem( "pReadBytesArray", pReadBytesArray.ToHex() );
			responseLogMessage.AddItem( "readDataLen", $"0x{readDataLen:X4}" );
			return responseLogMessage;
		}

		/// <summary>
		/// Parameter form of the request log, used by InvokeFunction before the native call.
		/// </summary>
		public static APhySdkRequestLogMessage CreateRequestLogMessageStatic( IntPtr pAdapter, byte addr, byte[] pBytesToWriteArray, ushort bytesToWriteLen, byte[] pReadBytesArray, ushort readDataLen )
		{
			APhySdkRequestLogMessage requestLogMessage = new APhySdkRequestLogMessage( "i2c_adapter_write_read" );
			requestLogMessage.AddItem( "pAdapter", pAdapter.ToString() );
			requestLogMessage.AddItem( "addr", $"0x{addr:X2}" );
			requestLogMessage.AddItem( "pBytesToWriteArray", pBytesToWriteArray.ToHex() );
			requestLogMessage.AddItem( "bytesToWriteLen", $"0x{bytesToWriteLen:X4}" );
			requestLogMessage.AddItem( "pReadBytesArray", pReadBytesArray.ToHex() );
			requestLogMessage.AddItem( "readDataLen", $"0x{readDataLen:X4}" );
			return requestLogMessage;
		}

		/// <summary>
		/// Parameter form of the response log, used by InvokeFunction after the native call with
		/// the new status.
		/// </summary>
		public static APhySdkResponseLogMessage CreateResponseLogMessageStatic( NativeStatusEnum @return, IntPtr pAdapter, byte addr, byte[] pBytesToWriteArray, ushort bytesToWriteLen, byte[] pReadBytesArray, ushort readDataLen )
		{
			APhySdkResponseLogMessage responseLogMessage = new APhySdkResponseLogMessage( "i2c_adapter_write_read" );
			responseLogMessage.AddItem( "return", @return.ToString() );
			responseLogMessage.AddItem( "pAdapter", pAdapter.ToString() );
			responseLogMessage.AddItem( "addr", $"0x{addr:X2}" );
			responseLogMessage.AddItem( "pBytesToWriteArray", pBytesToWriteArray.ToHex() );
			responseLogMessage.AddItem( "bytesToWriteLen", $"0x{bytesToWriteLen:X4}" );
			responseLogMessage.AddItem( "pReadBytesArray", pReadBytesArray.ToHex() );
			responseLogMessage.AddItem( "readDataLen", $"0x{readDataLen:X4}" );
			return responseLogMessage;
		}

	}

	/// <summary>
	/// Class for handling an as-phy sdk message of "i2c_adapter_write_read_err_is_possible" type.
	/// </summary>
	public class i2c_adapter_write_read_err_is_possible : APhySdkAcmpMessage,II2cHandleMessage
	{
		/// <summary>
		/// Fields start at their defaults; a caller fills them before invoking.
		/// </summary>
		public i2c_adapter_write_read_err_is_possible()
		{
		}

		/// <summary>
		/// The only difference from i2c_adapter_write_read lies in this name, the native function
		/// called and the log names; the fields, payload order and checks are the same.
		/// </summary>
		public override string FunctionName => "i2c_adapter_write_read_err_is_possible";


		public override Type ReturnType => typeof(NativeStatusEnum);

		/// <summary>
		/// Backed by the inherited ReturnValue, which InvokeFunction sets from the native status.
		/// </summary>
		public NativeStatusEnum @return {
			get => (NativeStatusEnum)ReturnValue;
			set => ReturnValue = value;
		}

		/// <summary>
		/// Aliases the inherited Handle.
		/// </summary>
		public IntPtr pAdapter {
			get => Handle;
			set => Handle = value;
		}

		public byte addr;

		/// <summary>
		/// Bytes sent before the read; null counts as length 0 in the checks.
		/// </summary>
		public byte[] pBytesToWriteArray;

		/// <summary>
		/// Must not exceed the length of pBytesToWriteArray.
		/// </summary>
		public ushort bytesToWriteLen;

		/// <summary>
		/// Read buffer handed to the native call.
		/// </summary>
		public byte[] pReadBytesArray;

		/// <summary>
		/// Must not exceed the length of pReadBytesArray.
		/// </summary>
		public ushort readDataLen;


		/// <summary>
		/// Same six-value order as i2c_adapter_write_read; DeserializePayload depends on it.
		/// </summary>
		protected override void SerializePayload( List<byte> bytes )
		{
			SerializeValue( bytes, typeof(IntPtr), pAdapter );
			SerializeValue( bytes, typeof(byte), addr );
			SerializeValue( bytes, typeof(byte[]), pBytesToWriteArray );
			SerializeValue( bytes, typeof(ushort), bytesToWriteLen );
			SerializeValue( bytes, typeof(byte[]), pReadBytesArray );
			SerializeValue( bytes, typeof(ushort), readDataLen );
		}

		/// <summary>
		/// Reads the values back in the order SerializePayload wrote them.
		/// </summary>
		protected override void DeserializePayload( ByteReader reader )
		{
			pAdapter = (IntPtr)DeserializeValue( reader, typeof(IntPtr) );
			addr = (byte)DeserializeValue( reader, typeof(byte) );
			pBytesToWriteArray = (byte[])DeserializeValue( reader, typeof(byte[]) );
			bytesToWriteLen = (ushort)DeserializeValue( reader, typeof(ushort) );
			pReadBytesArray = (byte[])DeserializeValue( reader, typeof(byte[]) );
			readDataLen = (ushort)DeserializeValue( reader, typeof(ushort) );
		}

		public override void InvokeFunction()
		{
			if( CommunicationOptions.APhySdkFunctionsLoggingEnabled )
			{
				APhySdkRequestLogMessage requestLogMessage = CreateRequestLogMessageStatic( pAdapter, addr, pBytesToWriteArray, bytesToWriteLen, pReadBytesArray, readDataLen );
				Logs.Default.Info( requestLogMessage );
			}

			// Checked before the read length, so a bad write length is reported first.
			if( bytesToWriteLen > ( pBytesToWriteArray?.Length ?? 0 ) )
				throw new ArgumentOutOfRangeException( nameof(bytesToWriteLen) );
			// Null buffer with a nonzero readDataLen throws; zero passes.
			if( readDataLen > ( pReadBytesArray?.Length ?? 0 ) )
				throw new ArgumentOutOfRangeException( nameof(readDataLen) );

			// The status is kept in @return for the response log and for callers that read it
			// later.
			@return = libvalens_aphy.i2c_adapter_write_read_err_is_possible( pAdapter, addr, pBytesToWriteArray, bytesToWriteLen, pReadBytesArray, readDataLen );

			if( CommunicationOptions.APhySdkFunctionsLoggingEnabled )
			{
				// Built after the call, so it shows the read buffer's contents at return time.
				APhySdkResponseLogMessage responseLogMessage = CreateResponseLogMessageStatic( @return, pAdapter, addr, pBytesToWriteArray, bytesToWriteLen, pReadBytesArray, readDataLen );
				Logs.Default.Info( responseLogMessage );
			}
		}

		/// <summary>
		/// Same items and formats as the static request builder, taken from the fields.
		/// </summary>
		public override APhySdkRequestLogMessage CreateRequestLogMessage()
		{
			APhySdkRequestLogMessage requestLogMessage = new APhySdkRequestLogMessage( "i2c_adapter_write_read_err_is_possible" );
			requestLogMessage.AddItem( "pAdapter", pAdapter.ToString() );
			requestLogMessage.AddItem( "addr", $"0x{addr:X2}" );
			requestLogMessage.AddItem( "pBytesToWriteArray", pBytesToWriteArray.ToHex() );
			requestLogMessage.AddItem( "bytesToWriteLen", $"0x{bytesToWriteLen:X4}" );
			requestLogMessage.AddItem( "pReadBytesArray", pReadBytesArray.ToHex() );
			requestLogMessage.AddItem( "readDataLen", $"0x{readDataLen:X4}" );
			return requestLogMessage;
		}

		/// <summary>
		/// Status first, then the request items.
		/// </summary>
		public override APhySdkResponseLogMessage CreateResponseLogMessage()
		{
			APhySdkResponseLogMessage responseLogMessage = new APhySdkResponseLogMessage( "i2c_adapter_write_read_err_is_possible" );
			responseLogMessage.AddItem( "return", @return.ToString() );
			responseLogMessage.AddItem( "pAdapter", pAdapter.ToString() );
			responseLogMessage.AddItem( "addr", $"0x{addr:X2}" );
			responseLogMessage.AddItem( "pBytesToWriteArray", pBytesToWriteArray.ToHex() );
			responseLogMessage.AddItem( "bytesToWriteLen", $"0x{bytesToWriteLen:X4}" );
			responseLogMessage.AddItem( "pReadBytesArray", pReadBytesArray.ToHex() );
			responseLogMessage.AddItem( "readDataLen", $"0x{readDataLen:X4}" );
			return responseLogMessage;
		}

		/// <summary>
		/// Used by InvokeFunction before the length checks, with the field values as arguments.
		/// </summary>
		public static APhySdkRequestLogMessage CreateRequestLogMessageStatic( IntPtr pAdapter, byte addr, byte[] pBytesToWriteArray, ushort bytesToWriteLen, byte[] pReadBytesArray, ushort readDataLen )
		{
			APhySdkRequestLogMessage requestLogMessage = new APhySdkRequestLogMessage( "i2c_adapter_write_read_err_is_possible" );
			requestLogMessage.AddItem( "pAdapter", pAdapter.ToString() );
			requestLogMessage.AddItem( "addr", $"0x{addr:X2}" );
			requestLogMessage.AddItem( "pBytesToWriteArray", pBytesToWriteArray.ToHex() );
			requestLogMessage.AddItem( "bytesToWriteLen", $"0x{bytesToWriteLen:X4}" );
			requestLogMessage.AddItem( "pReadBytesArray", pReadBytesArray.ToHex() );
			requestLogMessage.AddItem( "readDataLen", $"0x{readDataLen:X4}" );
			return requestLogMessage;
		}

		/// <summary>
		/// Used by InvokeFunction after the native call, with the status just returned.
		/// </summary>
		public static APhySdkResponseLogMessage CreateResponseLogMessageStatic( NativeStatusEnum @return, IntPtr pAdapter, byte addr, byte[] pBytesToWriteArray, ushort bytesToWriteLen, byte[] pReadBytesArray, ushort readDataLen )
		{
			APhySdkResponseLogMessage responseLogMessage = new APhySdkResponseLogMessage( "i2c_adapter_write_read_err_is_possible" );
			responseLogMessage.AddItem( "return", @return.ToString() );
			responseLogMessage.AddItem( "pAdapter", pAdapter.ToString() );
			responseLogMessage.AddItem( "addr", $"0x{addr:X2}" );
			responseLogMessage.AddItem( "pBytesToWriteArray", pBytesToWriteArray.ToHex() );
			responseLogMessage.AddItem( "bytesToWriteLen", $"0x{bytesToWriteLen:X4}" );
			responseLogMessage.AddItem( "pReadBytesArray", pReadBytesArray.ToHex() );
			responseLogMessage.AddItem( "readDataLen", $"0x{readDataLen:X4}" );
			return responseLogMessage;
		}

	}

	/// <summary>
	/// Class for handling an as-phy sdk message of "i2c_adapter_read_regs" type.
	/// </summary>
	public class i2c_adapter_read_regs : APhySdkAcmpMessage,II2cHandleMessage
	{
		/// <summary>
		/// pRegsArray starts null and countOfRegs 0, a pair the check in InvokeFunction accepts.
		/// </summary>
		public i2c_adapter_read_regs()
		{
		}

		/// <summary>
		/// Matches the native function name and the log message names.
		/// </summary>
		public override string FunctionName => "i2c_adapter_read_regs";


		public override Type ReturnType => typeof(NativeStatusEnum);

		/// <summary>
		/// Wraps the inherited ReturnValue as a NativeStatusEnum.
		/// </summary>
		public NativeStatusEnum @return {
			get => (NativeStatusEnum)ReturnValue;
			set => ReturnValue = value;
		}

		/// <summary>
		/// Reads and writes the inherited Handle.
		/// </summary>
		public IntPtr pAdapter {
			get => Handle;
			set => Handle = value;
		}

		/// <summary>
		/// Device address passed to the native call; logged as two hex digits.
		/// </summary>
		public byte slaveAddr;

		/// <summary>
		/// Passed unchanged to the native call and logged in decimal, not hex.
		/// </summary>
		public byte regAddrSize;

		/// <summary>
		/// Passed unchanged to the native call and logged in decimal.
		/// </summary>
		public byte regValueSize;

		/// <summary>
		/// Register entries, serialized and deserialized as a whole with the type I2cRegInfo[].
		/// </summary>
		public I2cRegInfo[] pRegsArray;

		/// <summary>
		/// Number of entries of pRegsArray handed to the native call; being a uint, it is logged as
		/// eight hex digits.
		/// </summary>
		public uint countOfRegs;


		/// <summary>
		/// Writes three single bytes in a row; because they share a type, swapping two of them
		/// would not change the byte layout, only which value ends up in which field.
		/// </summary>
		protected override void SerializePayload( List<byte> bytes )
		{
			SerializeValue( bytes, typeof(IntPtr), pAdapter );
			SerializeValue( bytes, typeof(byte), slaveAddr );
			SerializeValue( bytes, typeof(byte), regAddrSize );
			SerializeValue( bytes, typeof(byte), regValueSize );
			SerializeValue( bytes, typeof(I2cRegInfo[]), pRegsArray );
			SerializeValue( bytes, typeof(uint), countOfRegs );
		}

		/// <summary>
		/// Reads in the serialized order, so the three size and address bytes land in their fields
		/// only while both methods keep the same sequence.
		/// </summary>
		protected override void DeserializePayload( ByteReader reader )
		{
			pAdapter = (IntPtr)DeserializeValue( reader, typeof(IntPtr) );
			slaveAddr = (byte)DeserializeValue( reader, typeof(byte) );
			regAddrSize = (byte)DeserializeValue( reader, typeof(byte) );
			regValueSize = (byte)DeserializeValue( reader, typeof(byte) );
			pRegsArray = (I2cRegInfo[])DeserializeValue( reader, typeof(I2cRegInfo[]) );
			countOfRegs = (uint)DeserializeValue( reader, typeof(uint) );
		}

		/// <summary>
		/// Same flow as the other messages, checking the register count against the array.
		/// </summary>
		public override void InvokeFunction()
		{
			if( CommunicationOptions.APhySdkFunctionsLoggingEnabled )
			{
				APhySdkRequestLogMessage requestLogMessage = CreateRequestLogMessageStatic( pAdapter, slaveAddr, regAddrSize, regValueSize, pRegsArray, countOfRegs );
				Logs.Default.Info( requestLogMessage );
			}

			// Both sides widen to long, so a count such as 4294967295 is compared as is and
			// throws, with no wraparound; a null array allows only 0.
			if( countOfRegs > ( pRegsArray?.Length ?? 0 ) )
				throw new ArgumentOutOfRangeException( nameof(countOfRegs) );

			// The array and the count are passed together; the check above ensures the count is no
			// larger than the array.
			@return = libvalens_aphy.i2c_adapter_read_regs( pAdapter, slaveAddr, regAddrSize, regValueSize, pRegsArray, countOfRegs );

			if( CommunicationOptions.APhySdkFunctionsLoggingEnabled )
			{
				APhySdkResponseLogMessage responseLogMessage = CreateResponseLogMessageStatic( @return, pAdapter, slaveAddr, regAddrSize, regValueSize, pRegsArray, countOfRegs );
				Logs.Default.Info( responseLogMessage );
			}
		}

		public override APhySdkRequestLogMessage CreateRequestLogMessage()
		{
			APhySdkRequestLogMessage requestLogMessage = new APhySdkRequestLogMessage( "i2c_adapter_read_regs" );
			requestLogMessage.AddItem( "pAdapter", pAdapter.ToString() );
			requestLogMessage.AddItem( "slaveAddr", $"0x{slaveAddr:X2}" );
			requestLogMessage.AddItem( "regAddrSize", regAddrSize.ToString() );
			requestLogMessage.AddItem( "regValueSize", regValueSize.ToString() );
			// Unlike the byte arrays of the other messages, the register array goes through
			// ToString, not ToHex.
			requestLogMessage.AddItem( "pRegsArray", pRegsArray.ToString() );
			// Eight hex digits, e.g. a count of 3 becomes 0x00000003.
			requestLogMessage.AddItem( "countOfRegs", $"0x{countOfRegs:X8}" );
			return requestLogMessage;
		}

		/// <summary>
		/// Status first, then the request items in field order.
		/// </summary>
		public override APhySdkResponseLogMessage CreateResponseLogMessage()
		{
			APhySdkResponseLogMessage responseLogMessage = new APhySdkResponseLogMessage( "i2c_adapter_read_regs" );
			responseLogMessage.AddItem( "return", @return.ToString() );
			responseLogMessage.AddItem( "pAdapter", pAdapter.ToString() );
			responseLogMessage.AddItem( "slaveAddr", $"0x{slaveAddr:X2}" );
			responseLogMessage.AddItem( "regAddrSize", regAddrSize.ToString() );
			responseLogMessage.AddItem( "regValueSize", regValueSize.ToString() );
			responseLogMessage.AddItem( "pRegsArray", pRegsArray.ToString() );
			responseLogMessage.AddItem( "countOfRegs", $"0x{countOfRegs:X8}" );
			return responseLogMessage;
		}

		/// <summary>
		/// Parameter form, called by InvokeFunction before the count check.
		/// </summary>
		public static APhySdkRequestLogMessage CreateRequestLogMessageStatic( IntPtr pAdapter, byte slaveAddr, byte regAddrSize, byte regValueSize, I2cRegInfo[] pRegsArray, uint countOfRegs )
		{
			APhySdkRequestLogMessage requestLogMessage = new APhySdkRequestLogMessage( "i2c_adapter_read_regs" );
			requestLogMessage.AddItem( "pAdapter", pAdapter.ToString() );
			requestLogMessage.AddItem( "slaveAddr", $"0x{slaveAddr:X2}" );
			requestLogMessage.AddItem( "regAddrSize", regAddrSize.ToString() );
			requestLogMessage.AddItem( "regValueSize", regValueSize.ToString() );
			requestLogMessage.AddItem( "pRegsArray", pRegsArray.ToString() );
			requestLogMessage.AddItem( "countOfRegs", $"0x{countOfRegs:X8}" );
			return requestLogMessage;
		}

		/// <summary>
		/// Parameter form, called after the native call with the new status.
		/// </summary>
		public static APhySdkResponseLogMessage CreateResponseLogMessageStatic( NativeStatusEnum @return, IntPtr pAdapter, byte slaveAddr, byte regAddrSize, byte regValueSize, I2cRegInfo[] pRegsArray, uint countOfRegs )
		{
			APhySdkResponseLogMessage responseLogMessage = new APhySdkResponseLogMessage( "i2c_adapter_read_regs" );
			responseLogMessage.AddItem( "return", @return.ToString() );
			responseLogMessage.AddItem( "pAdapter", pAdapter.ToString() );
			responseLogMessage.AddItem( "slaveAddr", $"0x{slaveAddr:X2}" );
			responseLogMessage.AddItem( "regAddrSize", regAddrSize.ToString() );
			responseLogMessage.AddItem( "regValueSize", regValueSize.ToString() );
			responseLogMessage.AddItem( "pRegsArray", pRegsArray.ToString() );
			responseLogMessage.AddItem( "countOfRegs", $"0x{countOfRegs:X8}" );
			return responseLogMessage;
		}

	}

	/// <summary>
	/// Class for handling an as-phy sdk message of "i2c_adapter_write_regs" type.
	/// </summary>
	public class i2c_adapter_write_regs : APhySdkAcmpMessage,II2cHandleMessage
	{
		/// <summary>
		/// Starts with a null array and a zero count.
		/// </summary>
		public i2c_adapter_write_regs()
		{
		}

		/// <summary>
		/// Only this name, the native function called and the log names differ from
		/// i2c_adapter_read_regs; the fields, order and check are the same.
		/// </summary>
		public override string FunctionName => "i2c_adapter_write_regs";


		public override Type ReturnType => typeof(NativeStatusEnum);

		/// <summary>
		/// Backed by the inherited ReturnValue.
		/// </summary>
		public NativeStatusEnum @return {
			get => (NativeStatusEnum)ReturnValue;
			set => ReturnValue = value;
		}

		/// <summary>
		/// Aliases the inherited Handle.
		/// </summary>
		public IntPtr pAdapter {
			get => Handle;
			set => Handle = value;
		}

		/// <summary>
		/// Device address, logged as two hex digits.
		/// </summary>
		public byte slaveAddr;

		/// <summary>
		/// Passed to the native call and logged in decimal.
		/// </summary>
		public byte regAddrSize;

		/// <summary>
		/// Passed to the native call and logged in decimal.
		/// </summary>
		public byte regValueSize;

		/// <summary>
		/// Register entries, serialized as a single value of type I2cRegInfo[].
		/// </summary>
		public I2cRegInfo[] pRegsArray;

		/// <summary>
		/// Must not exceed the length of pRegsArray, checked in InvokeFunction.
		/// </summary>
		public uint countOfRegs;


		/// <summary>
		/// Same order as i2c_adapter_read_regs: adapter, address, two sizes, array, count.
		/// </summary>
		protected override void SerializePayload( List<byte> bytes )
		{
			SerializeValue( bytes, typeof(IntPtr), pAdapter );
			SerializeValue( bytes, typeof(byte), slaveAddr );
			SerializeValue( bytes, typeof(byte), regAddrSize );
			SerializeValue( bytes, typeof(byte), regValueSize );
			SerializeValue( bytes, typeof(I2cRegInfo[]), pRegsArray );
			SerializeValue( bytes, typeof(uint), countOfRegs );
		}

		/// <summary>
		/// Reads in the serialized order, so both methods must change together.
		/// </summary>
		protected override void DeserializePayload( ByteReader reader )
		{
			pAdapter = (IntPtr)DeserializeValue( reader, typeof(IntPtr) );
			slaveAddr = (byte)DeserializeValue( reader, typeof(byte) );
			regAddrSize = (byte)DeserializeValue( reader, typeof(byte) );
			regValueSize = (byte)DeserializeValue( reader, typeof(byte) );
			pRegsArray = (I2cRegInfo[])DeserializeValue( reader, typeof(I2cRegInfo[]) );
			countOfRegs = (uint)DeserializeValue( reader, typeof(uint) );
		}

		/// <summary>
		/// Logs the request, checks the count, calls the native function, then logs the response.
		/// </summary>
		public override void InvokeFunction()
		{
			if( CommunicationOptions.APhySdkFunctionsLoggingEnabled )
			{
				APhySdkRequestLogMessage requestLogMessage = CreateRequestLogMessageStatic( pAdapter, slaveAddr, regAddrSize, regValueSize, pRegsArray, countOfRegs );
				Logs.Default.Info( requestLogMessage );
			}

			// The uint and int widen to long; e.g. an array of 2 with count 3 throws before any
			// native call.
			if( countOfRegs > ( pRegsArray?.Length ?? 0 ) )
				throw new ArgumentOutOfRangeException( nameof(countOfRegs) );

			// The status is stored in @return before the response log is built.
			@return = libvalens_aphy.i2c_adapter_write_regs( pAdapter, slaveAddr, regAddrSize, regValueSize, pRegsArray, countOfRegs );

			if( CommunicationOptions.APhySdkFunctionsLoggingEnabled )
			{
				APhySdkResponseLogMessage responseLogMessage = CreateResponseLogMessageStatic( @return, pAdapter, slaveAddr, regAddrSize, regValueSize, pRegsArray, countOfRegs );
				Logs.Default.Info( responseLogMessage );
			}
		}

		/// <summary>
		/// Built from the fields, matching the static request builder.
		/// </summary>
		public override APhySdkRequestLogMessage CreateRequestLogMessage()
		{
			APhySdkRequestLogMessage requestLogMessage = new APhySdkRequestLogMessage( "i2c_adapter_write_regs" );
			requestLogMessage.AddItem( "pAdapter", pAdapter.ToString() );
			requestLogMessage.AddItem( "slaveAddr", $"0x{slaveAddr:X2}" );
			requestLogMessage.AddItem( "regAddrSize", regAddrSize.ToString() );
			requestLogMessage.AddItem( "regValueSize", regValueSize.ToString() );
			requestLogMessage.AddItem( "pRegsArray", pRegsArray.ToString() );
			requestLogMessage.AddItem( "countOfRegs", $"0x{countOfRegs:X8}" );
			return requestLogMessage;
		}

		/// <summary>
		/// Status first, then the request items.
		/// </summary>
		public override APhySdkResponseLogMessage CreateResponseLogMessage()
		{
			APhySdkResponseLogMessage responseLogMessage = new APhySdkResponseLogMessage( "i2c_adapter_write_regs" );
			responseLogMessage.AddItem( "return", @return.ToString() );
			responseLogMessage.AddItem( "pAdapter", pAdapter.ToString() );
			responseLogMessage.AddItem( "slaveAddr", $"0x{slaveAddr:X2}" );
			responseLogMessage.AddItem( "regAddrSize", regAddrSize.ToString() );
			responseLogMessage.AddItem( "regValueSize", regValueSize.ToString() );
			responseLogMessage.AddItem( "pRegsArray", pRegsArray.ToString() );
			responseLogMessage.AddItem( "countOfRegs", $"0x{countOfRegs:X8}" );
			return responseLogMessage;
		}

		/// <summary>
		/// Takes the values as parameters; InvokeFunction passes the current fields.
		/// </summary>
		public static APhySdkRequestLogMessage CreateRequestLogMessageStatic( IntPtr pAdapter, byte slaveAddr, byte regAddrSize, byte regValueSize, I2cRegInfo[] pRegsArray, uint countOfRegs )
		{
			APhySdkRequestLogMessage requestLogMessage = new APhySdkRequestLogMessage( "i2c_adapter_write_regs" );
			requestLogMessage.AddItem( "pAdapter", pAdapter.ToString() );
			requestLogMessage.AddItem( "slaveAddr", $"0x{slaveAddr:X2}" );
			requestLogMessage.AddItem( "regAddrSize", regAddrSize.ToString() );
			requestLogMessage.AddItem( "regValueSize", regValueSize.ToString() );
			requestLogMessage.AddItem( "pRegsArray", pRegsArray.ToString() );
			requestLogMessage.AddItem( "countOfRegs", $"0x{countOfRegs:X8}" );
			return requestLogMessage;
		}

		/// <summary>
		/// Takes the returned status plus the same parameters as the request builder.
		/// </summary>
		public static APhySdkResponseLogMessage CreateResponseLogMessageStatic( NativeStatusEnum @return, IntPtr pAdapter, byte slaveAddr, byte regAddrSize, byte regValueSize, I2cRegInfo[] pRegsArray, uint countOfRegs )
		{
			APhySdkResponseLogMessage responseLogMessage = new APhySdkResponseLogMessage( "i2c_adapter_write_regs" );
			responseLogMessage.AddItem( "return", @return.ToString() );
			responseLogMessage.AddItem( "pAdapter", pAdapter.ToString() );
			responseLogMessage.AddItem( "slaveAddr", $"0x{slaveAddr:X2}" );
			responseLogMessage.AddItem( "regAddrSize", regAddrSize.ToString() );
			responseLogMessage.AddItem( "regValueSize", regValueSize.ToString() );
			responseLogMessage.AddItem( "pRegsArray", pRegsArray.ToString() );
			responseLogMessage.AddItem( "countOfRegs", $"0x{countOfRegs:X8}" );
			return responseLogMessage;
		}

	}


}
