/*
 * Represents one call to the native libvalens_aphy.acmp_read_acmd as a message object whose
 * arguments are a handle, a 16-bit register address, a size and a byte buffer. SerializePayload
 * and DeserializePayload move those arguments to and from a byte payload in one fixed order.
 * InvokeFunction makes the native call on the current field values and stores the native status in
 * @return. When APhy SDK function logging is enabled, it logs a request entry before the call and
 * a response entry after it. The handle lives in the base Handle, and the ACMP address comes from
 * the base logical and physical values, or from a handle lookup inside InvokeFunction.
 */
using System;
using System.Collections.Generic;
using Privito.Communication.Acmp;
using Privito.Common;
using Privito.Common.Bytes;


namespace Privito.Communication.APhy {
	public class acmp_read_acmd : APhySdkAcmpMessage, IAcmpHandleMessage {
		public override String FunctionName { get { return "acmp_read_acmd"; } }
		public override Type ReturnType { get { return typeof (NativeStatusEnum); } }
		/// <summary>
		/// Typed view over the base ReturnValue; setting it writes ReturnValue, so the two always
		/// hold the same status.
		/// </summary>
		public NativeStatusEnum @return { get { return (NativeStatusEnum) ReturnValue; } set { ReturnValue = value; } }
		
		/// <summary>
		/// Built anew on every read from the base logical and physical values, so it follows those
		/// values and not the handle.
		/// </summary>
		public AcmpAddress pAcmpAddress { get { return new AcmpAddress(this.logical, this.physical); } }
		/// <summary>
		/// Another name for the base Handle; setting either one changes both.
		/// </summary>
		public IntPtr pAcmp { get { return this.Handle; } set { this.Handle = value; } }
		public UInt16 regAddr;
		public UInt32 dataSize;
		public Byte[] pData;

		/// <summary>
		/// Writes handle, regAddr, dataSize, pData in this order with these types;
		/// DeserializePayload must read the same order and types, or every later field would be
		/// taken from the wrong bytes.
		/// </summary>
		protected override void SerializePayload(List<Byte> bytes) {
			SerializeValue(bytes, typeof(IntPtr), this.pAcmp);
			SerializeValue(bytes, typeof(UInt16), this.regAddr);
			SerializeValue(bytes, typeof(UInt32), this.dataSize);
			SerializeValue(bytes, typeof (Byte[]), this.pData);
		}

		/// <summary>
		/// Restores the fields in exactly the order SerializePayload wrote them.
		/// </summary>
		protected override void DeserializePayload(ByteReader reader) {
			this.pAcmp = (IntPtr) DeserializeValue(reader, typeof(IntPtr));
			this.regAddr = (UInt16) DeserializeValue(reader, typeof(UInt16));
			this.dataSize = (UInt32) DeserializeValue(reader, typeof(UInt32));
			this.pData = (Byte[]) DeserializeValue(reader, typeof(Byte[]));
		}
		
		/// <summary>
		/// The request entry is logged before the native call and the response entry after it, so
		/// the response shows the status and the contents of pData as they are once the call
		/// returns.
		/// </summary>
		public override void InvokeFunction() {
			if(CommunicationOptions.APhySdkFunctionsLoggingEnabled) {
				// The logged address is the one libvalens_aphy reports for the handle, not
				// pAcmpAddress, so it does not depend on logical and physical being set.
				APhySdkRequestLogMessage msg = CreateRequestLogMessageStatic(libvalens_aphy.GetAcmpAddressByHandle(this.pAcmp), this.pAcmp, regAddr, dataSize, pData);
				Logs.Default.Info(msg);
			}
			// The status goes through @return into ReturnValue, where CreateResponseLogMessage and
			// the base class read it.
			@return = libvalens_aphy.acmp_read_acmd(this.pAcmp, this.regAddr, this.dataSize, this.pData);
			if(CommunicationOptions.APhySdkFunctionsLoggingEnabled) {
				APhySdkResponseLogMessage msg = CreateResponseLogMessageStatic(@return, libvalens_aphy.GetAcmpAddressByHandle(this.pAcmp), this.pAcmp, regAddr, dataSize, pData);
				Logs.Default.Info(msg);
			}
		}
			
		/// <summary>
		/// Same items and formats as the static builder, but the address comes from pAcmpAddress
		/// instead of a handle lookup.
		/// </summary>
		public override APhySdkRequestLogMessage CreateRequestLogMessage() {
			APhySdkRequestLogMessage result = new APhySdkRequestLogMessage("acmp_read_acmd");
			result.AddItem("address", this.pAcmpAddress.ToString());
			result.AddItem("pAcmp", this.pAcmp.ToString());
			// Four hex digits fit the 16-bit register, e.g. 42 is logged as "0x002A".
			result.AddItem("regAddr", $"0x{regAddr:X4}");
			result.AddItem("dataSize", dataSize.ToString());
			result.AddItem("pData", HexString.ToHex(pData, ""));
			return result;
		}
		/// <summary>
		/// The status comes first, followed by the same items as the request entry.
		/// </summary>
		public override APhySdkResponseLogMessage CreateResponseLogMessage() {
			APhySdkResponseLogMessage result = new APhySdkResponseLogMessage("acmp_read_acmd");
			result.AddItem("return", @return.ToString());
			result.AddItem("address", this.pAcmpAddress.ToString());
			result.AddItem("pAcmp", this.pAcmp.ToString());
			result.AddItem("regAddr", $"0x{regAddr:X4}");
			result.AddItem("dataSize", dataSize.ToString());
			result.AddItem("pData", HexString.ToHex(pData, ""));
			return result;
		}
		
		/// <summary>
		/// Takes every value as an argument so InvokeFunction can log with the address found from
		/// the handle; keys and formats match the instance builders.
		/// </summary>
		public static APhySdkRequestLogMessage CreateRequestLogMessageStatic(AcmpAddress pAcmpAddress,IntPtr pAcmp,UInt16 regAddr,UInt32 dataSize,Byte[] pData) {
			APhySdkRequestLogMessage result = new APhySdkRequestLogMessage("acmp_read_acmd");
			result.AddItem("address", pAcmpAddress.ToString());
			result.AddItem("pAcmp",pAcmp.ToString());
			result.AddItem("regAddr",$"0x{regAddr:X4}");
			result.AddItem("dataSize",dataSize.ToString());
			result.AddItem("pData",HexString.ToHex(pData, ""));
			return result;
		}
		
		public static APhySdkResponseLogMessage CreateResponseLogMessageStatic(NativeStatusEnum @return,AcmpAddress pAcmpAddress,IntPtr pAcmp,UInt16 regAddr,UInt32 dataSize,Byte[] pData) {
			APhySdkResponseLogMessage result = new APhySdkResponseLogMessage("acmp_read_acmd");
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
