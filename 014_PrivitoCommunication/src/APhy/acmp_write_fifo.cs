/*
 * Represents one call to the native libvalens_aphy.acmp_write_fifo as a message object whose
 * arguments are a handle, a 32-bit register address, a size and a byte buffer held in pBytesArray.
 * SerializePayload and DeserializePayload move those arguments to and from a byte payload in one
 * fixed order. InvokeFunction makes the native call on the current field values and stores the
 * native status in @return. When APhy SDK function logging is enabled, it logs a request entry
 * before the call and a response entry after it. The handle is the base Handle, and the ACMP
 * address comes from the base logical and physical values, or from a handle lookup while logging.
 */
using System;
using System.Collections.Generic;
using Privito.Communication.Acmp;
using Privito.Common;
using Privito.Common.Bytes;


namespace Privito.Communication.APhy {
	public class acmp_write_fifo : APhySdkAcmpMessage, IAcmpHandleMessage {
		public override String FunctionName { get { return "acmp_write_fifo"; } }
		public override Type ReturnType { get { return typeof (NativeStatusEnum); } }
		/// <summary>
		/// Typed view over the base ReturnValue.
		/// </summary>
		public NativeStatusEnum @return { get { return (NativeStatusEnum) ReturnValue; } set { ReturnValue = value; } }
		
		/// <summary>
		/// Recomputed from logical and physical on every read.
		/// </summary>
		public AcmpAddress pAcmpAddress { get { return new AcmpAddress(this.logical, this.physical); } }
		/// <summary>
		/// Same storage as the base Handle.
		/// </summary>
		public IntPtr pAcmp { get { return this.Handle; } set { this.Handle = value; } }
		/// <summary>
		/// 32 bits wide, as in acmp_read_fifo, and logged with eight hex digits.
		/// </summary>
		public UInt32 regAddr;
		public UInt32 dataSize;
		/// <summary>
		/// The buffer is named pBytesArray here, and that name is also its log key, unlike the
		/// pData key used by the other wrappers.
		/// </summary>
		public Byte[] pBytesArray;

		/// <summary>
		/// Payload order is handle, 32-bit regAddr, dataSize, pBytesArray; DeserializePayload
		/// mirrors it, so a change in one must be made in the other.
		/// </summary>
		protected override void SerializePayload(List<Byte> bytes) {
			SerializeValue(bytes, typeof(IntPtr), this.pAcmp);
			SerializeValue(bytes, typeof(UInt32), this.regAddr);
			SerializeValue(bytes, typeof(UInt32), this.dataSize);
			SerializeValue(bytes, typeof (Byte[]), this.pBytesArray);
		}

		/// <summary>
		/// Reads the fields back in the order and widths SerializePayload wrote them.
		/// </summary>
		protected override void DeserializePayload(ByteReader reader) {
			this.pAcmp = (IntPtr) DeserializeValue(reader, typeof(IntPtr));
			this.regAddr = (UInt32) DeserializeValue(reader, typeof(UInt32));
			this.dataSize = (UInt32) DeserializeValue(reader, typeof(UInt32));
			this.pBytesArray = (Byte[]) DeserializeValue(reader, typeof(Byte[]));
		}
		
		/// <summary>
		/// The native call runs in every case; the two log entries around it are built only while
		/// APhy SDK function logging is enabled.
		/// </summary>
		public override void InvokeFunction() {
			if(CommunicationOptions.APhySdkFunctionsLoggingEnabled) {
				// The address for the log is looked up from the handle through libvalens_aphy
				// rather than taken from pAcmpAddress.
				APhySdkRequestLogMessage msg = CreateRequestLogMessageStatic(libvalens_aphy.GetAcmpAddressByHandle(this.pAcmp), this.pAcmp, regAddr, dataSize, pBytesArray);
				Logs.Default.Info(msg);
			}
			// The native status goes through @return into ReturnValue.
			@return = libvalens_aphy.acmp_write_fifo(this.pAcmp, this.regAddr, this.dataSize, this.pBytesArray);
			if(CommunicationOptions.APhySdkFunctionsLoggingEnabled) {
				APhySdkResponseLogMessage msg = CreateResponseLogMessageStatic(@return, libvalens_aphy.GetAcmpAddressByHandle(this.pAcmp), this.pAcmp, regAddr, dataSize, pBytesArray);
				Logs.Default.Info(msg);
			}
		}
			
		/// <summary>
		/// Instance request entry, using pAcmpAddress for the address item.
		/// </summary>
		public override APhySdkRequestLogMessage CreateRequestLogMessage() {
			APhySdkRequestLogMessage result = new APhySdkRequestLogMessage("acmp_write_fifo");
			result.AddItem("address", this.pAcmpAddress.ToString());
			result.AddItem("pAcmp", this.pAcmp.ToString());
			// Eight hex digits, e.g. 0x1000 is logged as "0x00001000".
			result.AddItem("regAddr", $"0x{regAddr:X8}");
			result.AddItem("dataSize", dataSize.ToString());
			result.AddItem("pBytesArray", HexString.ToHex(pBytesArray, ""));
			return result;
		}
		/// <summary>
		/// The status comes first, followed by the request items, including the buffer as it is
		/// after the call.
		/// </summary>
		public override APhySdkResponseLogMessage CreateResponseLogMessage() {
			APhySdkResponseLogMessage result = new APhySdkResponseLogMessage("acmp_write_fifo");
			result.AddItem("return", @return.ToString());
			result.AddItem("address", this.pAcmpAddress.ToString());
			result.AddItem("pAcmp", this.pAcmp.ToString());
			result.AddItem("regAddr", $"0x{regAddr:X8}");
			result.AddItem("dataSize", dataSize.ToString());
			result.AddItem("pBytesArray", HexString.ToHex(pBytesArray, ""));
			return result;
		}
		
		/// <summary>
		/// Static builders for logging from plain arguments inside InvokeFunction; keys and formats
		/// match the instance builders.
		/// </summary>
		public static APhySdkRequestLogMessage CreateRequestLogMessageStatic(AcmpAddress pAcmpAddress,IntPtr pAcmp,UInt32 regAddr,UInt32 dataSize,Byte[] pBytesArray) {
			APhySdkRequestLogMessage result = new APhySdkRequestLogMessage("acmp_write_fifo");
			result.AddItem("address", pAcmpAddress.ToString());
			result.AddItem("pAcmp",pAcmp.ToString());
			result.AddItem("regAddr",$"0x{regAddr:X8}");
			result.AddItem("dataSize",dataSize.ToString());
			result.AddItem("pBytesArray",HexString.ToHex(pBytesArray, ""));
			return result;
		}
		
		public static APhySdkResponseLogMessage CreateResponseLogMessageStatic(NativeStatusEnum @return,AcmpAddress pAcmpAddress,IntPtr pAcmp,UInt32 regAddr,UInt32 dataSize,Byte[] pBytesArray) {
			APhySdkResponseLogMessage result = new APhySdkResponseLogMessage("acmp_write_fifo");
			result.AddItem("return",@return.ToString());
			result.AddItem("address", pAcmpAddress.ToString());
			result.AddItem("pAcmp",pAcmp.ToString());
			result.AddItem("regAddr",$"0x{regAddr:X8}");
			result.AddItem("dataSize",dataSize.ToString());
			result.AddItem("pBytesArray",HexString.ToHex(pBytesArray, ""));
			return result;
		}
	}
}
