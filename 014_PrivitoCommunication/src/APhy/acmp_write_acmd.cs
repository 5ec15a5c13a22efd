/*
 * Represents one call to the native libvalens_aphy.acmp_write_acmd as a message object whose
 * arguments are a handle, a 16-bit register address, a size and a byte buffer. SerializePayload
 * and DeserializePayload move those arguments to and from a byte payload in one fixed order.
 * InvokeFunction makes the native call on the current field values and stores the native status in
 * @return. When APhy SDK function logging is enabled, the buffer contents appear in a request
 * entry before the call and in a response entry after it. The handle is the base Handle, and the
 * ACMP address comes from the base logical and physical values, or from a handle lookup inside
 * InvokeFunction.
 */
using System;
using System.Collections.Generic;
using Privito.Communication.Acmp;
using Privito.Common;
using Privito.Common.Bytes;


namespace Privito.Communication.APhy {
	public class acmp_write_acmd : APhySdkAcmpMessage, IAcmpHandleMessage {
		public override String FunctionName { get { return "acmp_write_acmd"; } }
		public override Type ReturnType { get { return typeof (NativeStatusEnum); } }
		/// <summary>
		/// Typed view over the base ReturnValue; setting it updates ReturnValue.
		/// </summary>
		public NativeStatusEnum @return { get { return (NativeStatusEnum) ReturnValue; } set { ReturnValue = value; } }
		
		/// <summary>
		/// Computed on each read from logical and physical, not from the handle.
		/// </summary>
		public AcmpAddress pAcmpAddress { get { return new AcmpAddress(this.logical, this.physical); } }
		/// <summary>
		/// Alias for the base Handle.
		/// </summary>
		public IntPtr pAcmp { get { return this.Handle; } set { this.Handle = value; } }
		/// <summary>
		/// 16-bit register address, logged with four hex digits.
		/// </summary>
		public UInt16 regAddr;
		public UInt32 dataSize;
		public Byte[] pData;

		/// <summary>
		/// Payload order is handle, 16-bit regAddr, dataSize, pData; DeserializePayload has to read
		/// the same order and widths, or the fields after the mismatch are misread.
		/// </summary>
		protected override void SerializePayload(List<Byte> bytes) {
			SerializeValue(bytes, typeof(IntPtr), this.pAcmp);
			SerializeValue(bytes, typeof(UInt16), this.regAddr);
			SerializeValue(bytes, typeof(UInt32), this.dataSize);
			SerializeValue(bytes, typeof (Byte[]), this.pData);
		}

		/// <summary>
		/// Restores fields in the order and widths SerializePayload used.
		/// </summary>
		protected override void DeserializePayload(ByteReader reader) {
			this.pAcmp = (IntPtr) DeserializeValue(reader, typeof(IntPtr));
			this.regAddr = (UInt16) DeserializeValue(reader, typeof(UInt16));
			this.dataSize = (UInt32) DeserializeValue(reader, typeof(UInt32));
			this.pData = (Byte[]) DeserializeValue(reader, typeof(Byte[]));
		}
		
		/// <summary>
		/// Request entry before the native call and response entry after it; the native call is
		/// made whether or not logging is on.
		/// </summary>
		public override void InvokeFunction() {
			if(CommunicationOptions.APhySdkFunctionsLoggingEnabled) {
				// The address for the log is what libvalens_aphy reports for the handle.
				APhySdkRequestLogMessage msg = CreateRequestLogMessageStatic(libvalens_aphy.GetAcmpAddressByHandle(this.pAcmp), this.pAcmp, regAddr, dataSize, pData);
				Logs.Default.Info(msg);
			}
			// The status is kept in ReturnValue through @return for the response entry and the
			// base class.
			@return = libvalens_aphy.acmp_write_acmd(this.pAcmp, this.regAddr, this.dataSize, this.pData);
			if(CommunicationOptions.APhySdkFunctionsLoggingEnabled) {
				APhySdkResponseLogMessage msg = CreateResponseLogMessageStatic(@return, libvalens_aphy.GetAcmpAddressByHandle(this.pAcmp), this.pAcmp, regAddr, dataSize, pData);
				Logs.Default.Info(msg);
			}
		}
			
		/// <summary>
		/// Same content as the static request builder, but the address comes from pAcmpAddress.
		/// </summary>
		public override APhySdkRequestLogMessage CreateRequestLogMessage() {
			APhySdkRequestLogMessage result = new APhySdkRequestLogMessage("acmp_write_acmd");
			result.AddItem("address", this.pAcmpAddress.ToString());
			result.AddItem("pAcmp", this.pAcmp.ToString());
			// Formats the register as four hex digits, e.g. 300 becomes "0x012C".
			result.AddItem("regAddr", $"0x{regAddr:X4}");
			result.AddItem("dataSize", dataSize.ToString());
			result.AddItem("pData", HexString.ToHex(pData, ""));
			return result;
		}
		/// <summary>
		/// Status first, then the same items as the request entry.
		/// </summary>
		public override APhySdkResponseLogMessage CreateResponseLogMessage() {
			APhySdkResponseLogMessage result = new APhySdkResponseLogMessage("acmp_write_acmd");
			result.AddItem("return", @return.ToString());
			result.AddItem("address", this.pAcmpAddress.ToString());
			result.AddItem("pAcmp", this.pAcmp.ToString());
			result.AddItem("regAddr", $"0x{regAddr:X4}");
			result.AddItem("dataSize", dataSize.ToString());
			result.AddItem("pData", HexString.ToHex(pData, ""));
			return result;
		}
		
		/// <summary>
		/// Static builders let InvokeFunction log from plain arguments with the handle-derived
		/// address; keep keys and formats in step with the instance builders.
		/// </summary>
		public static APhySdkRequestLogMessage CreateRequestLogMessageStatic(AcmpAddress pAcmpAddress,IntPtr pAcmp,UInt16 regAddr,UInt32 dataSize,Byte[] pData) {
			APhySdkRequestLogMessage result = new APhySdkRequestLogMessage("acmp_write_acmd");
			result.AddItem("address", pAcmpAddress.ToString());
			result.AddItem("pAcmp",pAcmp.ToString());
			result.AddItem("regAddr",$"0x{regAddr:X4}");
			result.AddItem("dataSize",dataSize.ToString());
			result.AddItem("pData",HexString.ToHex(pData, ""));
			return result;
		}
		
		public static APhySdkResponseLogMessage CreateResponseLogMessageStatic(NativeStatusEnum @return,AcmpAddress pAcmpAddress,IntPtr pAcmp,UInt16 regAddr,UInt32 dataSize,Byte[] pData) {
			APhySdkResponseLogMessage result = new APhySdkResponseLogMessage("acmp_write_acmd");
			result.AddItem("return",@return.ToString());
			result.AddItem("address", pAcmpAddress.ToString());
			result.AddItem("pAcmp",pAcmp.ToString());
			result.AddItem("regAddr",$"0x{regAddr:X4}");
			result.AddItem("dataSize",dataSize.ToString());
			result.AddItem("pData",HexString.ToHex(pData, ""));
			return result;
		}
	}
}
