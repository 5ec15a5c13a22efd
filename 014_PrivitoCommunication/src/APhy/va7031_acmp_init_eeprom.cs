/*
 * Wraps the native init call for an EEPROM handle. The payload is that single IntPtr, and
 * InvokeFunction passes it to libvalens_aphy.va7031_acmp_init_eeprom and keeps the
 * CyletraReturnEnum result in ReturnValue. InvokeFunction's log entries carry the address that
 * GetAcmpEepromAddressByHandle returns for the handle. The instance builders use the three
 * inherited values logical, physical and eeprom instead.
 */
using Privito.Common;
using Privito.Common.Bytes;
using System;
using System.Collections.Generic;

namespace Privito.Communication.APhy
{
    public class va7031_acmp_init_eeprom : APhySdkAcmpEepromMessage, IAcmpEepromHandleMessage
    {
        public override string FunctionName { get => "va7031_acmp_init_eeprom"; }
        /// <summary>
        /// Unlike the register messages, the result is a CyletraReturnEnum, not a NativeStatusEnum.
        /// </summary>
        public override Type ReturnType => typeof(CyletraReturnEnum);

        public CyletraReturnEnum @return
        {
            get => (CyletraReturnEnum)ReturnValue;
            set => ReturnValue = value;
        }

        /// <summary>
        /// Built anew on each access from the inherited logical, physical and eeprom values; only
        /// the instance log builders read it.
        /// </summary>
        public Privito.Communication.Acmp.AcmpEepromAddress pSelfAddress => new Privito.Communication.Acmp.AcmpEepromAddress(logical, physical, eeprom);
        public IntPtr pSelf { get => Handle; set => Handle = value; } /* [In]  */

        /// <summary>
        /// The handle is the whole payload, so DeserializePayload must read exactly one IntPtr and
        /// nothing else.
        /// </summary>
        protected override void SerializePayload(List<byte> bytes)
        {
            SerializeValue(bytes, typeof(IntPtr), pSelf);
        }

        protected override void DeserializePayload(ByteReader reader)
        {
            pSelf = (IntPtr)DeserializeValue(reader, typeof(IntPtr));
        }

        public override void InvokeFunction()
        {
            if (CommunicationOptions.APhySdkFunctionsLoggingEnabled)
            {
                // Uses the eeprom lookup, not GetAcmpAddressByHandle, because the address logged
                // here is an AcmpEepromAddress with a third part.
                var requestLogMessage = CreateRequestLogMessageStatic(libvalens_aphy.GetAcmpEepromAddressByHandle(pSelf), pSelf);
                Logs.Default.Info(requestLogMessage);
            }

            @return = libvalens_aphy.va7031_acmp_init_eeprom(pSelf);

            if (CommunicationOptions.APhySdkFunctionsLoggingEnabled)
            {
                // The lookup runs again after the call rather than reusing the earlier result.
                var responseLogMessage = CreateResponseLogMessageStatic(@return, libvalens_aphy.GetAcmpEepromAddressByHandle(pSelf), pSelf);
                Logs.Default.Info(responseLogMessage);
            }
        }

        public override APhySdkRequestLogMessage CreateRequestLogMessage()
        {
            var requestLogMessage = new APhySdkRequestLogMessage("va7031_acmp_init_eeprom");

            requestLogMessage.AddItem("address", pSelfAddress.ToString());
            requestLogMessage.AddItem("pSelf", $"{pSelf}");

            return requestLogMessage;
        }

        public override APhySdkResponseLogMessage CreateResponseLogMessage()
        {
            var responseLogMessage = new APhySdkResponseLogMessage("va7031_acmp_init_eeprom");

            responseLogMessage.AddItem("return", $"{@return}");
            responseLogMessage.AddItem("address", pSelfAddress.ToString());
            responseLogMessage.AddItem("pSelf", $"{pSelf}");

            return responseLogMessage;
        }

        public static APhySdkRequestLogMessage CreateRequestLogMessageStatic(Privito.Communication.Acmp.AcmpEepromAddress pSelfAddress, IntPtr pSelf)
        {
            var requestLogMessage = new APhySdkRequestLogMessage("va7031_acmp_init_eeprom");

            requestLogMessage.AddItem("address", pSelfAddress.ToString());
            requestLogMessage.AddItem("pSelf", $"{pSelf}");

            return requestLogMessage;
        }

        /// <summary>
        /// Typed to CyletraReturnEnum, so it does not accept the NativeStatusEnum results of the
        /// register messages.
        /// </summary>
        public static APhySdkResponseLogMessage CreateResponseLogMessageStatic(CyletraReturnEnum @return, Privito.Communication.Acmp.AcmpEepromAddress pSelfAddress, IntPtr pSelf)
        {
            var responseLogMessage = new APhySdkResponseLogMessage("va7031_acmp_init_eeprom");

            responseLogMessage.AddItem("return", $"{@return}");
            responseLogMessage.AddItem("address", pSelfAddress.ToString());
            responseLogMessage.AddItem("pSelf", $"{pSelf}");

            return responseLogMessage;
        }

    }
}
