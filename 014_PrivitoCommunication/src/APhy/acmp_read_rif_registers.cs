/*
 * Wraps the native batch register call for a handle. The message carries the handle, an array of
 * RegInfo entries and a count, which SerializePayload and DeserializePayload move in that order.
 * InvokeFunction passes all three to libvalens_aphy.acmp_read_rif_registers and stores the status
 * in ReturnValue. The array is marked [In,Out], so after the call it holds whatever the native
 * side left in each entry. With APhySdkFunctionsLoggingEnabled set, request and response entries
 * listing every element are logged around the call.
 */
using Privito.Common;
using Privito.Common.Bytes;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Privito.Communication.APhy
{
    public class acmp_read_rif_registers : APhySdkAcmpMessage, IAcmpHandleMessage
    {
        public override string FunctionName { get => "acmp_read_rif_registers"; }
        public override Type ReturnType => typeof(NativeStatusEnum);

        public NativeStatusEnum @return
        {
            get => (NativeStatusEnum)ReturnValue;
            set => ReturnValue = value;
        }

        public Privito.Communication.Acmp.AcmpAddress pAcmpAddress => new Privito.Communication.Acmp.AcmpAddress(logical, physical);
        public IntPtr pAcmp { get => Handle; set => Handle = value; } /* [In]  */
        /// <summary>
        /// countOfRegs reaches the native call as a separate value; this class does not derive
        /// either one from the other.
        /// </summary>
        public RegInfo[] pRegsArray; /* [In,Out]  */
        public uint countOfRegs; /* [In]  */

        protected override void SerializePayload(List<byte> bytes)
        {
            SerializeValue(bytes, typeof(IntPtr), pAcmp);
            SerializeValue(bytes, typeof(RegInfo[]), pRegsArray);
            SerializeValue(bytes, typeof(uint), countOfRegs);
        }

        protected override void DeserializePayload(ByteReader reader)
        {
            pAcmp = (IntPtr)DeserializeValue(reader, typeof(IntPtr));
            // DeserializeValue returns object, so this cast needs the stream to hold a RegInfo
            // array right after the handle.
            pRegsArray = (RegInfo[])DeserializeValue(reader, typeof(RegInfo[]));
            countOfRegs = (uint)DeserializeValue(reader, typeof(uint));
        }

        public override void InvokeFunction()
        {
            if (CommunicationOptions.APhySdkFunctionsLoggingEnabled)
            {
                // The request entry shows the array as sent and the response entry shows it again
                // after the call, so comparing the two shows what the native side changed.
                var requestLogMessage = CreateRequestLogMessageStatic(libvalens_aphy.GetAcmpAddressByHandle(pAcmp), pAcmp, pRegsArray, countOfRegs);
                Logs.Default.Info(requestLogMessage);
            }

            @return = libvalens_aphy.acmp_read_rif_registers(pAcmp, pRegsArray, countOfRegs);

            if (CommunicationOptions.APhySdkFunctionsLoggingEnabled)
            {
                var responseLogMessage = CreateResponseLogMessageStatic(@return, libvalens_aphy.GetAcmpAddressByHandle(pAcmp), pAcmp, pRegsArray, countOfRegs);
                Logs.Default.Info(responseLogMessage);
            }
        }

        public override APhySdkRequestLogMessage CreateRequestLogMessage()
        {
            var requestLogMessage = new APhySdkRequestLogMessage("acmp_read_rif_registers");

            requestLogMessage.AddItem("address", pAcmpAddress.ToString());
            requestLogMessage.AddItem("pAcmp", $"{pAcmp}");
            // Each element prints as {0xADDRESS, 0xVALUE}, both padded to eight hex digits; the
            // doubled braces become literal braces. One entry with address 0x10 and value 5 gives
            // [{0x00000010, 0x00000005}], and an empty array gives []. Select throws on a null
            // source, so pRegsArray must be set before any log builder runs.
            requestLogMessage.AddItem("pRegsArray", $"[{string.Join(", ", pRegsArray.Select(x => $"{{0x{x.address:X8}, 0x{x.value:X8}}}"))}]");
            // The count is logged in hex as well, so 3 appears as 0x00000003.
            requestLogMessage.AddItem("countOfRegs", $"0x{countOfRegs:X8}");

            return requestLogMessage;
        }

        public override APhySdkResponseLogMessage CreateResponseLogMessage()
        {
            var responseLogMessage = new APhySdkResponseLogMessage("acmp_read_rif_registers");

            responseLogMessage.AddItem("return", $"{@return}");
            responseLogMessage.AddItem("address", pAcmpAddress.ToString());
            responseLogMessage.AddItem("pAcmp", $"{pAcmp}");
            responseLogMessage.AddItem("pRegsArray", $"[{string.Join(", ", pRegsArray.Select(x => $"{{0x{x.address:X8}, 0x{x.value:X8}}}"))}]");
            responseLogMessage.AddItem("countOfRegs", $"0x{countOfRegs:X8}");

            return responseLogMessage;
        }

        public static APhySdkRequestLogMessage CreateRequestLogMessageStatic(Privito.Communication.Acmp.AcmpAddress pAcmpAddress, IntPtr pAcmp, RegInfo[] pRegsArray, uint countOfRegs)
        {
            var requestLogMessage = new APhySdkRequestLogMessage("acmp_read_rif_registers");

            requestLogMessage.AddItem("address", pAcmpAddress.ToString());
            requestLogMessage.AddItem("pAcmp", $"{pAcmp}");
            requestLogMessage.AddItem("pRegsArray", $"[{string.Join(", ", pRegsArray.Select(x => $"{{0x{x.address:X8}, 0x{x.value:X8}}}"))}]");
            requestLogMessage.AddItem("countOfRegs", $"0x{countOfRegs:X8}");

            return requestLogMessage;
        }

        /// <summary>
        /// InvokeFunction calls this after the native call, so the array values logged here are the
        /// ones written back.
        /// </summary>
        public static APhySdkResponseLogMessage CreateResponseLogMessageStatic(NativeStatusEnum @return, Privito.Communication.Acmp.AcmpAddress pAcmpAddress, IntPtr pAcmp, RegInfo[] pRegsArray, uint countOfRegs)
        {
            var responseLogMessage = new APhySdkResponseLogMessage("acmp_read_rif_registers");

            responseLogMessage.AddItem("return", $"{@return}");
            responseLogMessage.AddItem("address", pAcmpAddress.ToString());
            responseLogMessage.AddItem("pAcmp", $"{pAcmp}");
            responseLogMessage.AddItem("pRegsArray", $"[{string.Join(", ", pRegsArray.Select(x => $"{{0x{x.address:X8}, 0x{x.value:X8}}}"))}]");
            responseLogMessage.AddItem("countOfRegs", $"0x{countOfRegs:X8}");

            return responseLogMessage;
        }

    }
}
