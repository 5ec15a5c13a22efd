/*
 * Wraps one native register write for a handle, with a 16-bit address and a 32-bit data value, all
 * inputs. InvokeFunction hands them to libvalens_aphy.acmp_write_acmd_reg and keeps the returned
 * NativeStatusEnum in ReturnValue. SerializePayload and DeserializePayload handle the three fields
 * in one fixed order. When logging is enabled, InvokeFunction's entries take their address from
 * the handle lookup, while the instance builders use the inherited logical and physical values.
 */
using Privito.Common;
using Privito.Common.Bytes;
using System;
using System.Collections.Generic;

namespace Privito.Communication.APhy
{
    public class acmp_write_acmd_reg : APhySdkAcmpMessage, IAcmpHandleMessage
    {
        public override string FunctionName { get => "acmp_write_acmd_reg"; }
        public override Type ReturnType => typeof(NativeStatusEnum);

        public NativeStatusEnum @return
        {
            get => (NativeStatusEnum)ReturnValue;
            set => ReturnValue = value;
        }

        public Privito.Communication.Acmp.AcmpAddress pAcmpAddress => new Privito.Communication.Acmp.AcmpAddress(logical, physical);
        public IntPtr pAcmp { get => Handle; set => Handle = value; } /* [In]  */
        /// <summary>
        /// A ushort here, unlike the uint address of acmp_write_rif_reg, so it holds at most 0xFFFF
        /// and is logged with X4.
        /// </summary>
        public ushort address; /* [In]  */
        /// <summary>
        /// Input only and passed by value, so unlike pData in acmp_read_acmd_reg, the call cannot
        /// change it, and request and response logs show the same value.
        /// </summary>
        public uint data; /* [In]  */

        protected override void SerializePayload(List<byte> bytes)
        {
            SerializeValue(bytes, typeof(IntPtr), pAcmp);
            SerializeValue(bytes, typeof(ushort), address);
            // Third in the payload; DeserializePayload must read handle, address and data in the
            // same order.
            SerializeValue(bytes, typeof(uint), data);
        }

        protected override void DeserializePayload(ByteReader reader)
        {
            pAcmp = (IntPtr)DeserializeValue(reader, typeof(IntPtr));
            address = (ushort)DeserializeValue(reader, typeof(ushort));
            data = (uint)DeserializeValue(reader, typeof(uint));
        }

        public override void InvokeFunction()
        {
            if (CommunicationOptions.APhySdkFunctionsLoggingEnabled)
            {
                var requestLogMessage = CreateRequestLogMessageStatic(libvalens_aphy.GetAcmpAddressByHandle(pAcmp), pAcmp, address, data);
                Logs.Default.Info(requestLogMessage);
            }

            // The status is stored before the response entry is built, so that entry can include
            // it.
            @return = libvalens_aphy.acmp_write_acmd_reg(pAcmp, address, data);

            if (CommunicationOptions.APhySdkFunctionsLoggingEnabled)
            {
                var responseLogMessage = CreateResponseLogMessageStatic(@return, libvalens_aphy.GetAcmpAddressByHandle(pAcmp), pAcmp, address, data);
                Logs.Default.Info(responseLogMessage);
            }
        }

        public override APhySdkRequestLogMessage CreateRequestLogMessage()
        {
            var requestLogMessage = new APhySdkRequestLogMessage("acmp_write_acmd_reg");

            requestLogMessage.AddItem("address", pAcmpAddress.ToString());
            requestLogMessage.AddItem("pAcmp", $"{pAcmp}");
            // With X4, address 0x2F logs as 0x002F; with X8, data 0x1234 logs as 0x00001234.
            requestLogMessage.AddItem("address", $"0x{address:X4}");
            requestLogMessage.AddItem("data", $"0x{data:X8}");

            return requestLogMessage;
        }

        public override APhySdkResponseLogMessage CreateResponseLogMessage()
        {
            var responseLogMessage = new APhySdkResponseLogMessage("acmp_write_acmd_reg");

            responseLogMessage.AddItem("return", $"{@return}");
            responseLogMessage.AddItem("address", pAcmpAddress.ToString());
            responseLogMessage.AddItem("pAcmp", $"{pAcmp}");
            responseLogMessage.AddItem("address", $"0x{address:X4}");
            responseLogMessage.AddItem("data", $"0x{data:X8}");

            return responseLogMessage;
        }

        public static APhySdkRequestLogMessage CreateRequestLogMessageStatic(Privito.Communication.Acmp.AcmpAddress pAcmpAddress, IntPtr pAcmp, ushort address, uint data)
        {
            var requestLogMessage = new APhySdkRequestLogMessage("acmp_write_acmd_reg");

            requestLogMessage.AddItem("address", pAcmpAddress.ToString());
            requestLogMessage.AddItem("pAcmp", $"{pAcmp}");
            requestLogMessage.AddItem("address", $"0x{address:X4}");
            requestLogMessage.AddItem("data", $"0x{data:X8}");

            return requestLogMessage;
        }

        /// <summary>
        /// Takes the status as a parameter, so it needs no instance; its items match the request
        /// entry, with the status first.
        /// </summary>
        public static APhySdkResponseLogMessage CreateResponseLogMessageStatic(NativeStatusEnum @return, Privito.Communication.Acmp.AcmpAddress pAcmpAddress, IntPtr pAcmp, ushort address, uint data)
        {
            var responseLogMessage = new APhySdkResponseLogMessage("acmp_write_acmd_reg");

            responseLogMessage.AddItem("return", $"{@return}");
            responseLogMessage.AddItem("address", pAcmpAddress.ToString());
            responseLogMessage.AddItem("pAcmp", $"{pAcmp}");
            responseLogMessage.AddItem("address", $"0x{address:X4}");
            responseLogMessage.AddItem("data", $"0x{data:X8}");

            return responseLogMessage;
        }

    }
}
