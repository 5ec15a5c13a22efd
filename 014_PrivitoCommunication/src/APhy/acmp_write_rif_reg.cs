/*
 * Wraps a single native write for a handle where, unlike acmp_write_acmd_reg, the address is a
 * full 32-bit uint. InvokeFunction passes handle, address and data to
 * libvalens_aphy.acmp_write_rif_reg and keeps the NativeStatusEnum result in ReturnValue. The
 * payload methods carry the same three fields in a fixed order. With
 * APhySdkFunctionsLoggingEnabled set, one entry is logged before and one after the call, each with
 * the address found for the handle.
 */
using Privito.Common;
using Privito.Common.Bytes;
using System;
using System.Collections.Generic;

namespace Privito.Communication.APhy
{
    public class acmp_write_rif_reg : APhySdkAcmpMessage, IAcmpHandleMessage
    {
        public override string FunctionName { get => "acmp_write_rif_reg"; }
        public override Type ReturnType => typeof(NativeStatusEnum);

        public NativeStatusEnum @return
        {
            get => (NativeStatusEnum)ReturnValue;
            set => ReturnValue = value;
        }

        /// <summary>
        /// Computed from the inherited logical and physical values on each access; the instance log
        /// builders use it and InvokeFunction does not.
        /// </summary>
        public Privito.Communication.Acmp.AcmpAddress pAcmpAddress => new Privito.Communication.Acmp.AcmpAddress(logical, physical);
        public IntPtr pAcmp { get => Handle; set => Handle = value; } /* [In]  */
        /// <summary>
        /// Serialized with typeof(uint), so a reader must take it as uint, not as the ushort that
        /// acmp_write_acmd_reg puts at the same position.
        /// </summary>
        public uint address; /* [In]  */
        public uint data; /* [In]  */

        protected override void SerializePayload(List<byte> bytes)
        {
            SerializeValue(bytes, typeof(IntPtr), pAcmp);
            SerializeValue(bytes, typeof(uint), address);
            SerializeValue(bytes, typeof(uint), data);
        }

        protected override void DeserializePayload(ByteReader reader)
        {
            pAcmp = (IntPtr)DeserializeValue(reader, typeof(IntPtr));
            // Reads the address as uint right after the handle, matching SerializePayload; reading
            // another type here would shift data as well.
            address = (uint)DeserializeValue(reader, typeof(uint));
            data = (uint)DeserializeValue(reader, typeof(uint));
        }

        public override void InvokeFunction()
        {
            if (CommunicationOptions.APhySdkFunctionsLoggingEnabled)
            {
                // The handle lookup serves logging only; the native call below receives the raw
                // handle.
                var requestLogMessage = CreateRequestLogMessageStatic(libvalens_aphy.GetAcmpAddressByHandle(pAcmp), pAcmp, address, data);
                Logs.Default.Info(requestLogMessage);
            }

            @return = libvalens_aphy.acmp_write_rif_reg(pAcmp, address, data);

            if (CommunicationOptions.APhySdkFunctionsLoggingEnabled)
            {
                var responseLogMessage = CreateResponseLogMessageStatic(@return, libvalens_aphy.GetAcmpAddressByHandle(pAcmp), pAcmp, address, data);
                Logs.Default.Info(responseLogMessage);
            }
        }

        public override APhySdkRequestLogMessage CreateRequestLogMessage()
        {
            var requestLogMessage = new APhySdkRequestLogMessage("acmp_write_rif_reg");

            requestLogMessage.AddItem("address", pAcmpAddress.ToString());
            requestLogMessage.AddItem("pAcmp", $"{pAcmp}");
            // X8 here versus X4 in the acmd write, so address 0x2F logs as 0x0000002F.
            requestLogMessage.AddItem("address", $"0x{address:X8}");
            requestLogMessage.AddItem("data", $"0x{data:X8}");

            return requestLogMessage;
        }

        public override APhySdkResponseLogMessage CreateResponseLogMessage()
        {
            var responseLogMessage = new APhySdkResponseLogMessage("acmp_write_rif_reg");

            responseLogMessage.AddItem("return", $"{@return}");
            responseLogMessage.AddItem("address", pAcmpAddress.ToString());
            responseLogMessage.AddItem("pAcmp", $"{pAcmp}");
            responseLogMessage.AddItem("address", $"0x{address:X8}");
            responseLogMessage.AddItem("data", $"0x{data:X8}");

            return responseLogMessage;
        }

        public static APhySdkRequestLogMessage CreateRequestLogMessageStatic(Privito.Communication.Acmp.AcmpAddress pAcmpAddress, IntPtr pAcmp, uint address, uint data)
        {
            var requestLogMessage = new APhySdkRequestLogMessage("acmp_write_rif_reg");

            requestLogMessage.AddItem("address", pAcmpAddress.ToString());
            requestLogMessage.AddItem("pAcmp", $"{pAcmp}");
            requestLogMessage.AddItem("address", $"0x{address:X8}");
            requestLogMessage.AddItem("data", $"0x{data:X8}");

            return requestLogMessage;
        }

        public static APhySdkResponseLogMessage CreateResponseLogMessageStatic(NativeStatusEnum @return, Privito.Communication.Acmp.AcmpAddress pAcmpAddress, IntPtr pAcmp, uint address, uint data)
        {
            var responseLogMessage = new APhySdkResponseLogMessage("acmp_write_rif_reg");

            responseLogMessage.AddItem("return", $"{@return}");
            responseLogMessage.AddItem("address", pAcmpAddress.ToString());
            responseLogMessage.AddItem("pAcmp", $"{pAcmp}");
            responseLogMessage.AddItem("address", $"0x{address:X8}");
            responseLogMessage.AddItem("data", $"0x{data:X8}");

            return responseLogMessage;
        }

    }
}
