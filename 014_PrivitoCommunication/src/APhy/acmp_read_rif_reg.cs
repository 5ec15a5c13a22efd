/*
 * Represents one call to the native libvalens_aphy.acmp_read_rif_reg as a message object whose
 * arguments are a handle, a 32-bit address and one 32-bit value. SerializePayload and
 * DeserializePayload move these arguments to and from a byte payload in one fixed order.
 * InvokeFunction passes pData to the native call by reference, so the call can write a value
 * straight into the field. It stores the native status in @return and, when APhy SDK function
 * logging is enabled, logs the values before and after the call. The handle is the base Handle,
 * and the ACMP address comes from the base logical and physical values, or from a handle lookup
 * while logging.
 */
using System;
using System.Collections.Generic;
using Privito.Communication.Acmp;
using Privito.Common;
using Privito.Common.Bytes;


namespace Privito.Communication.APhy {
	public class acmp_read_rif_reg : APhySdkAcmpMessage, IAcmpHandleMessage {
		public override String FunctionName { get { return "acmp_read_rif_reg"; } }
		public override Type ReturnType { get { return typeof (NativeStatusEnum); } }
		/// <summary>
		/// Typed view over the base ReturnValue.
		/// </summary>
		public NativeStatusEnum @return { get { return (NativeStatusEnum) ReturnValue; } set { ReturnValue = value; } }
		
		/// <summary>
		/// Rebuilt from logical and physical on every read.
		/// </summary>
		public AcmpAddress pAcmpAddress { get { return new AcmpAddress(this.logical, this.physical); } }
		/// <summary>
		/// Same storage as the base Handle.
		/// </summary>
		public IntPtr pAcmp { get { return this.Handle; } set { this.Handle = value; } }
		public UInt32 address;
		/// <summary>
		/// A plain 32-bit value rather than a buffer; InvokeFunction hands it to the native call by
		/// reference.
		/// </summary>
		public UInt32 pData;

		/// <summary>
		/// Payload is handle, address, pData in this order; DeserializePayload must read the same
		/// order and types.
		/// </summary>
		protected override void SerializePayload(List<Byte> bytes) {
			SerializeValue(bytes, typeof(IntPtr), this.pAcmp);
			SerializeValue(bytes, typeof(UInt32), this.address);
			SerializeValue(bytes, typeof(UInt32), this.pData);
		}

		/// <summary>
		/// Reads back exactly what SerializePayload wrote, including the pData value held when the
		/// message was serialized.
		/// </summary>
		protected override void DeserializePayload(ByteReader reader) {
			this.pAcmp = (IntPtr) DeserializeValue(reader, typeof(IntPtr));
			this.address = (UInt32) DeserializeValue(reader, typeof(UInt32));
			this.pData = (UInt32) DeserializeValue(reader, typeof(UInt32));
		}
		
		public override void InvokeFunction() {
			if(CommunicationOptions.APhySdkFunctionsLoggingEnabled) {
				// The static builders take pData by ref only to match the native signature; they
				// format it and do not assign it.
				APhySdkRequestLogMessage msg = CreateRequestLogMessageStatic(libvalens_aphy.GetAcmpAddressByHandle(this.pAcmp), this.pAcmp, address, ref pData);
				Logs.Default.Info(msg);
			}
			// Passing ref this.pData lets the native call overwrite the field, so the response log
			// and any later serialization use the value held after the call.
			@return = libvalens_aphy.acmp_read_rif_reg(this.pAcmp, this.address, ref this.pData);
			if(CommunicationOptions.APhySdkFunctionsLoggingEnabled) {
				APhySdkResponseLogMessage msg = CreateResponseLogMessageStatic(@return, libvalens_aphy.GetAcmpAddressByHandle(this.pAcmp), this.pAcmp, address, ref pData);
				Logs.Default.Info(msg);
			}
		}
			
		/// <summary>
		/// The key "address" is used twice: first for the ACMP address, then for the 32-bit address
		/// argument in eight hex digits, e.g. 0x10 as "0x00000010".
		/// </summary>
		public override APhySdkRequestLogMessage CreateRequestLogMessage() {
			APhySdkRequestLogMessage result = new APhySdkRequestLogMessage("acmp_read_rif_reg");
			result.AddItem("address", this.pAcmpAddress.ToString());
			result.AddItem("pAcmp", this.pAcmp.ToString());
			result.AddItem("address", $"0x{address:X8}");
			result.AddItem("pData", $"0x{pData:X8}");
			return result;
		}
		/// <summary>
		/// Status first, then the request items, with pData showing whatever the native call left
		/// in it.
		/// </summary>
		public override APhySdkResponseLogMessage CreateResponseLogMessage() {
			APhySdkResponseLogMessage result = new APhySdkResponseLogMessage("acmp_read_rif_reg");
			result.AddItem("return", @return.ToString());
			result.AddItem("address", this.pAcmpAddress.ToString());
			result.AddItem("pAcmp", this.pAcmp.ToString());
			result.AddItem("address", $"0x{address:X8}");
			result.AddItem("pData", $"0x{pData:X8}");
			return result;
		}
		
		/// <summary>
		/// Static form used by InvokeFunction, taking the address found from the handle; keys and
		/// formats match the instance builders.
		/// </summary>
		public static APhySdkRequestLogMessage CreateRequestLogMessageStatic(AcmpAddress pAcmpAddress,IntPtr pAcmp,UInt32 address,ref UInt32 pData) {
			APhySdkRequestLogMessage result = new APhySdkRequestLogMessage("acmp_read_rif_reg");
			result.AddItem("address", pAcmpAddress.ToString());
			result.AddItem("pAcmp",pAcmp.ToString());
			result.AddItem("address",$"0x{address:X8}");
			result.AddItem("pData",$"0x{pData:X8}");
			return result;
		}
		
		public static APhySdkResponseLogMessage CreateResponseLogMessageStatic(NativeStatusEnum @return,AcmpAddress pAcmpAddress,IntPtr pAcmp,UInt32 address,ref UInt32 pData) {
			APhySdkResponseLogMessage result = new APhySdkResponseLogMessage("acmp_read_rif_reg");
			result.AddItem("return",@return.ToString());
			result.AddItem("address", pAcmpAddress.ToString());
			result.AddItem("pAcmp",pAcmp.ToString());
			result.AddItem("address",$"0x{address:X8}");
			result.AddItem("pData",$"0x{pData:X8}");
			return result;
		}
	}
}
