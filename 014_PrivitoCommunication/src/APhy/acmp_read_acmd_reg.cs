/*
 * Wraps one native register read for a handle. The message carries the handle, a 16-bit register
 * address and a 32-bit data slot. SerializePayload and DeserializePayload move those three fields
 * in a fixed order. InvokeFunction passes them to libvalens_aphy.acmp_read_acmd_reg, stores the
 * status in ReturnValue and leaves the read value in pData. When
 * CommunicationOptions.APhySdkFunctionsLoggingEnabled is set, InvokeFunction logs one entry before
 * and one after the call, using the address that GetAcmpAddressByHandle returns for the handle,
 * while the instance log builders use the inherited logical and physical values instead.
 */
using Privito.Common;
using Privito.Common.Bytes;
using System;
using System.Collections.Generic;

namespace Privito.Communication.APhy
{
    public class acmp_read_acmd_reg : APhySdkAcmpMessage, IAcmpHandleMessage
    {
        public override string FunctionName { get => "acmp_read_acmd_reg"; }
        public override Type ReturnType => typeof(NativeStatusEnum);

        public NativeStatusEnum @return
        {
            get => (NativeStatusEnum)ReturnValue;
            set => ReturnValue = value;
        }

        /// <summary>
        /// Built anew on each access from the inherited logical and physical values; in this class
        /// only the instance log builders read it, not InvokeFunction.
        /// </summary>
        public Privito.Communication.Acmp.AcmpAddress pAcmpAddress => new Privito.Communication.Acmp.AcmpAddress(logical, physical);
        public IntPtr pAcmp { get => Handle; set => Handle = value; } /* [In]  */
        public ushort address; /* [In]  */
        /// <summary>
        /// Marked [Out], yet it is still serialized and deserialized; after InvokeFunction it holds
        /// what the native read wrote through ref.
        /// </summary>
        public uint pData; /* [Out]  */

        /// <summary>
        /// Writes handle, address, then pData; DeserializePayload reads in this same order, so
        /// changing one without the other shifts every field after the change.
        /// </summary>
        protected override void SerializePayload(List<byte> bytes)
        {
            SerializeValue(bytes, typeof(IntPtr), pAcmp);
            SerializeValue(bytes, typeof(ushort), address);
            SerializeValue(bytes, typeof(uint), pData);
        }

        protected override void DeserializePayload(ByteReader reader)
        {
            pAcmp = (IntPtr)DeserializeValue(reader, typeof(IntPtr));
            address = (ushort)DeserializeValue(reader, typeof(ushort));
            pData = (uint)DeserializeValue(reader, typeof(uint));
        }

        public override void InvokeFunction()
        {
            if (CommunicationOptions.APhySdkFunctionsLoggingEnabled)
            {
                // Logged before the call, so pData shows whatever value the message held
                // beforehand, not the value read.
                var requestLogMessage = CreateRequestLogMessageStatic(libvalens_aphy.GetAcmpAddressByHandle(pAcmp), pAcmp, address, ref pData);
                Logs.Default.Info(requestLogMessage);
            }

            // pData goes by ref, so the native call overwrites it in place and the response log
            // below sees the new value.
            @return = libvalens_aphy.acmp_read_acmd_reg(pAcmp, address, ref pData);

            if (CommunicationOptions.APhySdkFunctionsLoggingEnabled)
            {
                var responseLogMessage = CreateResponseLogMessageStatic(@return, libvalens_aphy.GetAcmpAddressByHandle(pAcmp), pAcmp, address, ref pData);
                Logs.Default.Info(responseLogMessage);
            }
        }

        public override APhySdkRequestLogMessage CreateRequestLogMessage()
        {
            var requestLogMessage = new APhySdkRequestLogMessage("acmp_read_acmd_reg");

            requestLogMessage.AddItem("address", pAcmpAddress.ToString());
            requestLogMessage.AddItem("pAcmp", $"{pAcmp}");
            // X4 pads the 16-bit address to four hex digits, so 0x1A logs as 0x001A; pData uses
            // X8, so 255 logs as 0x000000FF.
            requestLogMessage.AddItem("address", $"0x{address:X4}");
            requestLogMessage.AddItem("pData", $"0x{pData:X8}");

            return requestLogMessage;
        }

        public override APhySdkResponseLogMessage CreateResponseLogMessage()
        {
            var responseLogMessage = new APhySdkResponseLogMessage("acmp_read_acmd_reg");

            responseLogMessage.AddItem("return", $"{@return}");
            responseLogMessage.AddItem("address", pAcmpAddress.ToString());
            responseLogMessage.AddItem("pAcmp", $"{pAcmp}");
            responseLogMessage.AddItem("address", $"0x{address:X4}");
            responseLogMessage.AddItem("pData", $"0x{pData:X8}");

            return responseLogMessage;
        }

        /// <summary>
        /// Needs no instance: InvokeFunction supplies the handle-derived address instead of
        /// pAcmpAddress, and pData, though taken by ref, is only read here.
        /// </summary>
        public static APhySdkRequestLogMessage CreateRequestLogMessageStatic(Privito.Communication.Acmp.AcmpAddress pAcmpAddress, IntPtr pAcmp, ushort address, ref uint pData)
        {
            var requestLogMessage = new APhySdkRequestLogMessage("acmp_read_acmd_reg");

            requestLogMessage.AddItem("address", pAcmpAddress.ToString());
            requestLogMessage.AddItem("pAcmp", $"{pAcmp}");
            requestLogMessage.AddItem("address", $"0x{address:X4}");
            requestLogMessage.AddItem("pData", $"0x{pData:X8}");

            return requestLogMessage;
        }

        public static APhySdkResponseLogMessage CreateResponseLogMessageStatic(NativeStatusEnum @return, Privito.Communication.Acmp.AcmpAddress pAcmpAddress, IntPtr pAcmp, ushort address, ref uint pData)
        {
            var responseLogMessage = new APhySdkResponseLogMessage("acmp_read_acmd_reg");

            responseLogMessage.AddItem("return", $"{@return}");
            responseLogMessage.AddItem("address", pAcmpAddress.ToString());
            responseLogMessage.AddItem("pAcmp", $"{pAcmp}");
            responseLogMessage.AddItem("address", $"0x{address:X4}");
            responseLogMessage.AddItem("pData", $"0x{pData:X8}");

            return responseLogMessage;
        }

    }
}
