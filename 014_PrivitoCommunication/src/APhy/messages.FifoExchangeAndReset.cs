/*
 * Wraps two native SDK calls as request messages: a VCP exchange through the chip's data FIFO and
 * a software warm reset of the chip behind an ACMP handle. Each class writes its fields to a byte
 * list and reads them back in the same fixed order. InvokeFunction passes the fields to the native
 * library and stores the result in @return, which is backed by the base ReturnValue. When SDK
 * function logging is on, a log entry is written before and after the call. The static log
 * builders are shared by InvokeFunction and the instance overrides. InvokeFunction asks the
 * library for the address behind the handle, while the overrides rebuild the address from the base
 * logical and physical values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Privito.Common;
using Privito.Common.Bytes;
using Privito.Communication.Acmp;

namespace Privito.Communication.APhy
{
    /// <summary>
    /// One VCP request through the chip's data FIFO; the reply fills pVcpResponse up to
    /// pActualVcpResponseSize bytes.
    /// </summary>
    public class va70xx_native_fifo_exchange : APhySdkAcmpMessage, IAcmpFifoHandleMessage
    {
        public override string FunctionName => @"va70xx_native_fifo_exchange";
        public override Type ReturnType => typeof(FifoExchangeCodeEnum);
        public FifoExchangeCodeEnum @return { get => (FifoExchangeCodeEnum)ReturnValue; set => ReturnValue = value; }
        /// <summary>
        /// Built anew on each read from the base logical and physical values, so it reflects them
        /// rather than asking the library what the handle points to.
        /// </summary>
        public Privito.Communication.Acmp.AcmpAddress pHandleAddress { get => new Privito.Communication.Acmp.AcmpAddress(logical, physical); }
        public IntPtr pHandle { get => Handle; set => Handle = value; }
        public byte[] pVcpRequest;
        public uint vcpRequestSize;
        public byte[] pVcpResponse;
        public uint vcpResponseBufferSize;
        /// <summary>
        /// Passed by ref to the native call, which writes the number of reply bytes into it; the
        /// response log shows only that many bytes of pVcpResponse.
        /// </summary>
        public uint pActualVcpResponseSize;

        /// <summary>
        /// Writes six values in a fixed order that DeserializePayload reads back in the same order;
        /// changing one list without the other shifts every later field.
        /// </summary>
        protected override void SerializePayload(List<byte> bytes)
        {
            SerializeValue(bytes, typeof(IntPtr), pHandle);
            SerializeValue(bytes, typeof(byte[]), pVcpRequest);
            SerializeValue(bytes, typeof(uint), vcpRequestSize);
            SerializeValue(bytes, typeof(byte[]), pVcpResponse);
            SerializeValue(bytes, typeof(uint), vcpResponseBufferSize);
            // The reply count travels too, so a deserialized copy keeps the count the native call
            // wrote.
            SerializeValue(bytes, typeof(uint), pActualVcpResponseSize);
        }

        protected override void DeserializePayload(ByteReader reader)
        {
            pHandle = (IntPtr)DeserializeValue(reader, typeof(IntPtr));
            pVcpRequest = (byte[])DeserializeValue(reader, typeof(byte[]));
            vcpRequestSize = (uint)DeserializeValue(reader, typeof(uint));
            pVcpResponse = (byte[])DeserializeValue(reader, typeof(byte[]));
            vcpResponseBufferSize = (uint)DeserializeValue(reader, typeof(uint));
            pActualVcpResponseSize = (uint)DeserializeValue(reader, typeof(uint));
        }

        public override void InvokeFunction()
        {
            if (CommunicationOptions.APhySdkFunctionsLoggingEnabled)
            {
                // The address is looked up from the handle through the library here, not rebuilt
                // from logical and physical as in CreateRequestLogMessage.
                var logMessage = CreateRequestLogMessageStatic(libvalens_aphy.GetAcmpFifoAddressByHandle(pHandle), pHandle, pVcpRequest, vcpRequestSize, pVcpResponse, vcpResponseBufferSize, ref pActualVcpResponseSize);
                Logs.Default.Info(logMessage);
            }
            // The native call fills pVcpResponse, at most vcpResponseBufferSize bytes, and updates
            // the pActualVcpResponseSize field of this instance through the ref.
            @return = libvalens_aphy.va70xx_native_fifo_exchange(pHandle, pVcpRequest, vcpRequestSize, pVcpResponse, vcpResponseBufferSize, ref pActualVcpResponseSize);
            if (CommunicationOptions.APhySdkFunctionsLoggingEnabled)
            {
                // Built after the call, so the logged reply length is the one the call just wrote.
                var logMessage = CreateResponseLogMessageStatic(@return, libvalens_aphy.GetAcmpFifoAddressByHandle(pHandle), pHandle, pVcpRequest, vcpRequestSize, pVcpResponse, vcpResponseBufferSize, ref pActualVcpResponseSize);
                Logs.Default.Info(logMessage);
            }
        }

        public override APhySdkRequestLogMessage CreateRequestLogMessage()
        {
            return CreateRequestLogMessageStatic(pHandleAddress, pHandle, pVcpRequest, vcpRequestSize, pVcpResponse, vcpResponseBufferSize, ref pActualVcpResponseSize);
        }

        public override APhySdkResponseLogMessage CreateResponseLogMessage()
        {
            return CreateResponseLogMessageStatic(@return, pHandleAddress, pHandle, pVcpRequest, vcpRequestSize, pVcpResponse, vcpResponseBufferSize, ref pActualVcpResponseSize);
        }

        /// <summary>
        /// The ref reply count is accepted only to keep the native parameter list; the request
        /// entry does not log it or pVcpResponse.
        /// </summary>
        public static APhySdkRequestLogMessage CreateRequestLogMessageStatic(Privito.Communication.Acmp.AcmpAddress pHandleAddress, IntPtr pHandle, byte[] pVcpRequest, uint vcpRequestSize, byte[] pVcpResponse, uint vcpResponseBufferSize, ref uint pActualVcpResponseSize)
        {
            var logMessage = new APhySdkRequestLogMessage(@"va70xx_native_fifo_exchange");
            logMessage.AddItem("address", pHandleAddress.ToString());
            logMessage.AddItem("pHandle", pHandle.ToString());
            // Logs only the first vcpRequestSize bytes. A null array logs as empty, and a size
            // larger than the array logs the whole array because Take stops at the end. For
            // example, 8 bytes with vcpRequestSize 4 logs 4 bytes.
            logMessage.AddItem("pVcpRequest", HexString.ToHex((pVcpRequest ?? new byte[0]).Take((int)vcpRequestSize).ToArray()));
            logMessage.AddItem("vcpResponseBufferSize", vcpResponseBufferSize.ToString());
            return logMessage;
        }

        public static APhySdkResponseLogMessage CreateResponseLogMessageStatic(FifoExchangeCodeEnum @return, Privito.Communication.Acmp.AcmpAddress pHandleAddress, IntPtr pHandle, byte[] pVcpRequest, uint vcpRequestSize, byte[] pVcpResponse, uint vcpResponseBufferSize, ref uint pActualVcpResponseSize)
        {
            var logMessage = new APhySdkResponseLogMessage(@"va70xx_native_fifo_exchange");
            logMessage.AddItem("return", @return.ToString());
            logMessage.AddItem("address", pHandleAddress.ToString());
            logMessage.AddItem("pHandle", pHandle.ToString());
            // Same trimming with the actual reply count: a 256-byte buffer with
            // pActualVcpResponseSize 12 logs 12 bytes.
            logMessage.AddItem("pVcpResponse", HexString.ToHex((pVcpResponse ?? new byte[0]).Take((int)pActualVcpResponseSize).ToArray()));
            return logMessage;
        }
    }

    /// <summary>
    /// Software warm reset of the chip behind an ACMP handle.
    /// </summary>
    public class run_sw_warm_reset_va70xx : APhySdkAcmpMessage, IAcmpHandleMessage
    {
        public override string FunctionName => @"run_sw_warm_reset_va70xx";
        public override Type ReturnType => typeof(NativeStatusEnum);
        public NativeStatusEnum @return { get => (NativeStatusEnum)ReturnValue; set => ReturnValue = value; }
        /// <summary>
        /// Rebuilt from logical and physical on each read, like pHandleAddress in the FIFO message.
        /// </summary>
        public Privito.Communication.Acmp.AcmpAddress pAcmpAddress => new Privito.Communication.Acmp.AcmpAddress(logical, physical);
        public IntPtr pAcmp { get => Handle; set => Handle = value; }

        protected override void SerializePayload(List<byte> bytes)
        {
            // The handle is the whole payload; the reset call takes no other arguments.
            SerializeValue(bytes, typeof(IntPtr), pAcmp);
        }

        protected override void DeserializePayload(ByteReader reader)
        {
            pAcmp = (IntPtr)DeserializeValue(reader, typeof(IntPtr));
        }

        public override void InvokeFunction()
        {
            if (CommunicationOptions.APhySdkFunctionsLoggingEnabled)
            {
                // The address comes from the ACMP handle lookup, unlike the FIFO message, which
                // uses the FIFO lookup.
                Logs.Default.Info(CreateRequestLogMessageStatic(libvalens_aphy.GetAcmpAddressByHandle(pAcmp), pAcmp));
            }
            @return = libvalens_aphy.run_sw_warm_reset_va70xx(pAcmp);
            if (CommunicationOptions.APhySdkFunctionsLoggingEnabled)
            {
                Logs.Default.Info(CreateResponseLogMessageStatic(@return, libvalens_aphy.GetAcmpAddressByHandle(pAcmp), pAcmp));
            }
        }

        public override APhySdkRequestLogMessage CreateRequestLogMessage()
        {
            return CreateRequestLogMessageStatic(pAcmpAddress, pAcmp);
        }

        public override APhySdkResponseLogMessage CreateResponseLogMessage()
        {
            return CreateResponseLogMessageStatic(@return, pAcmpAddress, pAcmp);
        }

        public static APhySdkRequestLogMessage CreateRequestLogMessageStatic(Privito.Communication.Acmp.AcmpAddress pAcmpAddress, IntPtr pAcmp)
        {
            var logMessage = new APhySdkRequestLogMessage(@"run_sw_warm_reset_va70xx");
            logMessage.AddItem("address", pAcmpAddress.ToString());
            logMessage.AddItem("pAcmp", pAcmp.ToString());
            return logMessage;
        }

        public static APhySdkResponseLogMessage CreateResponseLogMessageStatic(NativeStatusEnum @return, Privito.Communication.Acmp.AcmpAddress pAcmpAddress, IntPtr pAcmp)
        {
            var logMessage = new APhySdkResponseLogMessage(@"run_sw_warm_reset_va70xx");
            logMessage.AddItem("return", @return.ToString());
            logMessage.AddItem("address", pAcmpAddress.ToString());
            logMessage.AddItem("pAcmp", pAcmp.ToString());
            return logMessage;
        }
    }
}
