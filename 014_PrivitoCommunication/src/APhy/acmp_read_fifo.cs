/*
 * Represents one call to the native libvalens_aphy.acmp_read_fifo as a message object whose
 * arguments are a handle, a 32-bit register address, a size and a byte buffer. SerializePayload
 * and DeserializePayload move those arguments to and from a byte payload in one fixed order.
 * InvokeFunction makes the native call on the current field values and keeps the native status in
 * @return. When APhy SDK function logging is on, it logs a request entry before the call and a
 * response entry after it. The handle is the base Handle, and the ACMP address comes from the base
 * logical and physical values, or from a handle lookup while logging.
 */
using System;
using System.Collections.Generic;
using Privito.Communication.Acmp;
using Privito.Common;
using Privito.Common.Bytes;


namespace Privito.Communication.APhy {
	public class acmp_read_fifo : APhySdkAcmpMessage, IAcmpHandleMessage {
		public override String FunctionName { get { return "acmp_read_fifo"; } }
		public override Type ReturnType { get { return typeof (NativeStatusEnum); } }
		/// <summary>
		/// Typed view over the base ReturnValue; writing it stores the status there.
		/// </summary>
		public NativeStatusEnum @return { get { return (NativeStatusEnum) ReturnValue; } set { ReturnValue = value; } }
		
		/// <summary>
		/// Created fresh on each read from the base logical and physical values, independent of the
		/// handle.
		/// </summary>
		public AcmpAddress pAcmpAddress { get { return new AcmpAddress(this.logical, this.physical); } }
		/// <summary>
		/// Alias for the base Handle; the two can never differ.
		/// </summary>
		public IntPtr pAcmp { get { return this.Handle; } set { this.Handle = value; } }
		/// <summary>
		/// Unlike acmp_read_acmd, the register address here is 32 bits wide, which changes both the
		/// payload layout and the log format.
		/// </summary>
		public UInt32 regAddr;
		public UInt32 dataSize;
		public Byte[] pData;

		/// <summary>
		/// Field order and types here fix the payload layout: handle, 32-bit regAddr, dataSize,
		/// then pData; DeserializePayload reads them back in the same sequence, so both must change
		/// together.
		/// </summary>
		protected override void SerializePayload(List<Byte> bytes) {
			SerializeValue(bytes, typeof(IntPtr), this.pAcmp);
			SerializeValue(bytes, typeof(UInt32), this.regAddr);
			SerializeValue(bytes, typeof(UInt32), this.dataSize);
			SerializeValue(bytes, typeof (Byte[]), this.pData);
		}

		/// <summary>
		/// Mirror of SerializePayload; reading a 16-bit regAddr here would shift dataSize and pData
		/// onto the wrong bytes.
		/// </summary>
		protected override void DeserializePayload(ByteReader reader) {
			this.pAcmp = (IntPtr) DeserializeValue(reader, typeof(IntPtr));
			this.regAddr = (UInt32) DeserializeValue(reader, typeof(UInt32));
			this.dataSize = (UInt32) DeserializeValue(reader, typeof(UInt32));
			this.pData = (Byte[]) DeserializeValue(reader, typeof(Byte[]));
		}
		
		/// <summary>
		/// Logging wraps the native call, so the response entry shows pData after the call and the
		/// returned status.
		/// </summary>
		public override void InvokeFunction() {
			if(CommunicationOptions.APhySdkFunctionsLoggingEnabled) {
				// Address for the log is looked up from the handle through libvalens_aphy rather
				// than built from logical and physical.
				APhySdkRequestLogMessage msg = CreateRequestLogMessageStatic(libvalens_aphy.GetAcmpAddressByHandle(this.pAcmp), this.pAcmp, regAddr, dataSize, pData);
				Logs.Default.Info(msg);
			}
			// The result is kept in ReturnValue through @return for the response log and the base
			// class.
			@return = libvalens_aphy.acmp_read_fifo(this.pAcmp, this.regAddr, this.dataSize, this.pData);
			if(CommunicationOptions.APhySdkFunctionsLoggingEnabled) {
				APhySdkResponseLogMessage msg = CreateResponseLogMessageStatic(@return, libvalens_aphy.GetAcmpAddressByHandle(this.pAcmp), this.pAcmp, regAddr, dataSize, pData);
				Logs.Default.Info(msg);
			}
		}
			
		/// <summary>
		/// Instance form of the request entry, using pAcmpAddress for the address item.
		/// </summary>
		public override APhySdkRequestLogMessage CreateRequestLogMessage() {
			APhySdkRequestLogMessage result = new APhySdkRequestLogMessage("acmp_read_fifo");
			result.AddItem("address", this.pAcmpAddress.ToString());
			result.AddItem("pAcmp", this.pAcmp.ToString());
			// Eight hex digits cover the full 32-bit register, e.g. 42 is logged as "0x0000002A".
			result.AddItem("regAddr", $"0x{regAddr:X8}");
			result.AddItem("dataSize", dataSize.ToString());
			result.AddItem("pData", HexString.ToHex(pData, ""));
			return result;
		}
		/// <summary>
		/// Status first, then the request items.
		/// </summary>
		public override APhySdkResponseLogMessage CreateResponseLogMessage() {
			APhySdkResponseLogMessage result = new APhySdkResponseLogMessage("acmp_read_fifo");
			result.AddItem("return", @return.ToString());
			result.AddItem("address", this.pAcmpAddress.ToString());
			result.AddItem("pAcmp", this.pAcmp.ToString());
			result.AddItem("regAddr", $"0x{regAddr:X8}");
			result.AddItem("dataSize", dataSize.ToString());
			result.AddItem("pData", HexString.ToHex(pData, ""));
			return result;
		}
		
		/// <summary>
		/// Static builders let InvokeFunction log from plain values with the handle-derived
		/// address; their keys and formats must stay in step with the instance builders.
		/// </summary>
		public static APhySdkRequestLogMessage CreateRequestLogMessageStatic(AcmpAddress pAcmpAddress,IntPtr pAcmp,UInt32 regAddr,UInt32 dataSize,Byte[] pData) {
			APhySdkRequestLogMessage result = new APhySdkRequestLogMessage("acmp_read_fifo");
			result.AddItem("address", pAcmpAddress.ToString());
			result.AddItem("pAcmp",pAcmp.ToString());
			result.AddItem("regAddr",$"0x{regAddr:X8}");
			result.AddItem("dataSize",dataSize.ToString());
			result.AddItem("pData",HexString.ToHex(pData, ""));
			return result;
		}
		
		public static APhySdkResponseLogMessage CreateResponseLogMessageStatic(NativeStatusEnum @return,AcmpAddress pAcmpAddress,IntPtr pAcmp,UInt32 regAddr,UInt32 dataSize,Byte[] pData) {
			APhySdkResponseLogMessage result = new APhySdkResponseLogMessage("acmp_read_fifo");
			result.AddItem("return",@return.ToString());
			result.AddItem("address", pAcmpAddress.ToString());
			result.AddItem("pAcmp",pAcmp.ToString());
			result.AddItem("regAddr",$"0x{regAddr:X8}");
			result.AddItem("dataSize",dataSize.ToString());
			result.AddItem("pData",HexString.ToHex(pData, ""));
			return result;
		}
	}
}
