/*
 * Wraps native APhy SDK functions as messages, one class per function, that can be turned into
 * bytes, rebuilt from bytes and then run. Each class keeps the function's arguments either in its
 * own public fields or in the handle and address members of its base class. SerializePayload
 * writes these values in a fixed order, and DeserializePayload reads them back in that same order,
 * so the two must always change together. InvokeFunction calls the matching libvalens_aphy
 * function and stores any result in the boxed ReturnValue. When
 * CommunicationOptions.APhySdkFunctionsLoggingEnabled is set, it logs a request entry before the
 * call and a response entry after it, using static log builders that take every value as an
 * argument.
 */
using System;
using System.CodeDom;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using Privito.Common;
using Privito.Common.Bytes;
using Privito.Communication.APhy;
using Privito.Communication.Acmp;

// AUTO-GENERATED MESSAGES
namespace Privito.Communication.APhy
{
    public class va7031_acmp_destroy_eeprom : APhySdkAcmpEepromMessage, IAcmpEepromHandleMessage
    {
        /// <summary>
        /// The static log builders below repeat this same literal rather than reading FunctionName,
        /// so the name must be kept identical in all three places or the log entries will disagree.
        /// </summary>
        public override string FunctionName => @"va7031_acmp_destroy_eeprom";
        public override Type ReturnType => typeof(void);
        
        /// <summary>
        /// Built anew on every read from the base fields logical, physical and eeprom, never from
        /// the handle. InvokeFunction instead looks the address up from the handle, so instance and
        /// static log entries can take their address from different sources.
        /// </summary>
        public AcmpEepromAddress pSelfAddress  { get => new AcmpEepromAddress(logical, physical, eeprom); }
        /// <summary>
        /// pSelf is only another name for the base Handle, so setting one changes the other and
        /// changes the value that SerializePayload writes.
        /// </summary>
        public IntPtr pSelf  { get => Handle; set => Handle = value; }

        protected override void SerializePayload(List<byte> bytes)
        {
            // The handle is the whole payload; DeserializePayload must read back exactly one
            // IntPtr for the byte positions to line up.
            SerializeValue(bytes, typeof(IntPtr), pSelf);
        }

        protected override void DeserializePayload(ByteReader reader)
        {
            // Setting pSelf here also sets the base Handle, so after deserialization the handle is
            // ready for InvokeFunction without any further step.
            pSelf = (IntPtr)DeserializeValue(reader, typeof(IntPtr));
        }

        public override void InvokeFunction()
        {
            // The option is read once before and once after the native call, so if it changes in
            // between, only one of the two entries is written.
            if (CommunicationOptions.APhySdkFunctionsLoggingEnabled)
            {
                // Uses the static builder with the address found by GetAcmpEepromAddressByHandle
                // from the handle, not pSelfAddress, so the logged address reflects the handle's
                // lookup rather than the base fields.
                var logMessage = CreateRequestLogMessageStatic(libvalens_aphy.GetAcmpEepromAddressByHandle(pSelf), pSelf);
                Logs.Default.Info(logMessage);
            }
            // Nothing is stored because ReturnType is void.
            libvalens_aphy.va7031_acmp_destroy_eeprom(pSelf);
            if (CommunicationOptions.APhySdkFunctionsLoggingEnabled)
            {
                // The address is looked up from the handle again after the native call has run,
                // rather than reusing the value from the request entry.
                var logMessage = CreateResponseLogMessageStatic(libvalens_aphy.GetAcmpEepromAddressByHandle(pSelf), pSelf);
                Logs.Default.Info(logMessage);
            }
        }

        /// <summary>
        /// Gives the same items in the same order as the static builder but takes the address from
        /// pSelfAddress; InvokeFunction in this class uses the static builders instead.
        /// </summary>
        public override APhySdkRequestLogMessage CreateRequestLogMessage()
        {
            var logMessage = new APhySdkRequestLogMessage(FunctionName);
            logMessage.AddItem("address", pSelfAddress.ToString());
            logMessage.AddItem("pSelf", pSelf.ToString());
            return logMessage;
        }
        
        public override APhySdkResponseLogMessage CreateResponseLogMessage()
        {
            var logMessage = new APhySdkResponseLogMessage(FunctionName);
            logMessage.AddItem("address", pSelfAddress.ToString());
            logMessage.AddItem("pSelf", pSelf.ToString());
            return logMessage;
        }
        
        /// <summary>
        /// Static so an entry can be built from plain values without a message instance; the items
        /// go in the order address, then pSelf, matching the instance builder.
        /// </summary>
        public static APhySdkRequestLogMessage CreateRequestLogMessageStatic(AcmpEepromAddress pSelfAddress, IntPtr pSelf)
        {
            var logMessage = new APhySdkRequestLogMessage(@"va7031_acmp_destroy_eeprom");
            logMessage.AddItem("address", pSelfAddress.ToString());
            logMessage.AddItem("pSelf", pSelf.ToString());
            return logMessage;
        }
        
        public static APhySdkResponseLogMessage CreateResponseLogMessageStatic(AcmpEepromAddress pSelfAddress, IntPtr pSelf)
        {
            var logMessage = new APhySdkResponseLogMessage(@"va7031_acmp_destroy_eeprom");
            logMessage.AddItem("address", pSelfAddress.ToString());
            logMessage.AddItem("pSelf", pSelf.ToString());
            return logMessage;
        }
    }

    /// <summary>
    /// Passes a handle, a memory address, a buffer and a size to the native read function, and
    /// keeps its CyletraReturnEnum result in ReturnValue.
    /// </summary>
    public class va7031_acmp_read_eeprom : APhySdkAcmpEepromMessage, IAcmpEepromHandleMessage
    {
        /// <summary>
        /// Logged as eight upper-case hex digits, so 255 appears as 0x000000FF.
        /// </summary>
        public uint memoryAddress;
        /// <summary>
        /// Buffer handed straight to the native function. InvokeFunction requires it to hold at
        /// least dataSize bytes, and it treats a null buffer as holding zero bytes.
        /// </summary>
        public byte[] pBytesArray;
        /// <summary>
        /// Carried as its own payload value rather than derived from pBytesArray.Length; it is
        /// checked against the buffer only when InvokeFunction runs, not when the message is built
        /// or deserialized.
        /// </summary>
        public uint dataSize;

        public override string FunctionName => @"va7031_acmp_read_eeprom";
        public override Type ReturnType => typeof(CyletraReturnEnum);
        /// <summary>
        /// Casts the boxed ReturnValue. Reading it before InvokeFunction or deserialization has set
        /// a CyletraReturnEnum will fail the cast.
        /// </summary>
        public CyletraReturnEnum @return { get => (CyletraReturnEnum)ReturnValue; set => ReturnValue = value; }
        public AcmpEepromAddress pSelfAddress  { get => new AcmpEepromAddress(logical, physical, eeprom); }
        public IntPtr pSelf  { get => Handle; set => Handle = value; }

        /// <summary>
        /// The order is handle, memoryAddress, pBytesArray, dataSize. The native call takes its
        /// arguments in this same order, and so do the static log builders.
        /// </summary>
        protected override void SerializePayload(List<byte> bytes)
        {
            SerializeValue(bytes, typeof(IntPtr), pSelf);
            SerializeValue(bytes, typeof(uint), memoryAddress);
            SerializeValue(bytes, typeof(byte[]), pBytesArray);
            SerializeValue(bytes, typeof(uint), dataSize);
        }

        protected override void DeserializePayload(ByteReader reader)
        {
            // Reads the four values in the order SerializePayload wrote them; each cast must match
            // the type written at that position.
            pSelf = (IntPtr)DeserializeValue(reader, typeof(IntPtr));
            memoryAddress = (uint)DeserializeValue(reader, typeof(uint));
            pBytesArray = (byte[])DeserializeValue(reader, typeof(byte[]));
            dataSize = (uint)DeserializeValue(reader, typeof(uint));
        }

        public override void InvokeFunction()
        {
            // Bounds dataSize by the buffer length, with null counted as length 0. For a 16-byte
            // buffer, dataSize 16 passes and 17 throws; with a null buffer, only dataSize 0
            // passes. Both sides are uint, so no negative size can slip through.
            if (dataSize > (pBytesArray == null ? 0u : (uint)pBytesArray.Length))
            {
                // Thrown before either log entry and before the native call, so a rejected message
                // leaves no log entry and no result in ReturnValue.
                throw new ArgumentOutOfRangeException(nameof(dataSize));
            }
            if (CommunicationOptions.APhySdkFunctionsLoggingEnabled)
            {
                var logMessage = CreateRequestLogMessageStatic(libvalens_aphy.GetAcmpEepromAddressByHandle(pSelf), pSelf, memoryAddress, pBytesArray, dataSize);
                Logs.Default.Info(logMessage);
            }
            // The @return setter boxes the result into ReturnValue; only after this line can the
            // @return getter be read without a failed cast.
            @return = libvalens_aphy.va7031_acmp_read_eeprom(pSelf, memoryAddress, pBytesArray, dataSize);
            if (CommunicationOptions.APhySdkFunctionsLoggingEnabled)
            {
                // Built after the call, so pBytesArray here shows the buffer as it stands after
                // the native function ran, while the request entry showed it before.
                var logMessage = CreateResponseLogMessageStatic(@return, libvalens_aphy.GetAcmpEepromAddressByHandle(pSelf), pSelf, memoryAddress, pBytesArray, dataSize);
                Logs.Default.Info(logMessage);
            }
        }

        public override APhySdkRequestLogMessage CreateRequestLogMessage()
        {
            var logMessage = new APhySdkRequestLogMessage(FunctionName);
            logMessage.AddItem("address", pSelfAddress.ToString());
            logMessage.AddItem("pSelf", pSelf.ToString());
            logMessage.AddItem("memoryAddress", string.Format("0x{0:X8}", memoryAddress));
            // The whole array is logged, not just its first dataSize bytes.
            logMessage.AddItem("pBytesArray", pBytesArray.ToHex(""));
            logMessage.AddItem("dataSize", dataSize.ToString());
            return logMessage;
        }
        
        public override APhySdkResponseLogMessage CreateResponseLogMessage()
        {
            var logMessage = new APhySdkResponseLogMessage(FunctionName);
            logMessage.AddItem("return", @return.ToString());
            logMessage.AddItem("address", pSelfAddress.ToString());
            logMessage.AddItem("pSelf", pSelf.ToString());
            logMessage.AddItem("memoryAddress", string.Format("0x{0:X8}", memoryAddress));
            logMessage.AddItem("pBytesArray", pBytesArray.ToHex(""));
            logMessage.AddItem("dataSize", dataSize.ToString());
            return logMessage;
        }
        
        public static APhySdkRequestLogMessage CreateRequestLogMessageStatic(AcmpEepromAddress pSelfAddress, IntPtr pSelf, uint memoryAddress, byte[] pBytesArray, uint dataSize)
        {
            var logMessage = new APhySdkRequestLogMessage(@"va7031_acmp_read_eeprom");
            logMessage.AddItem("address", pSelfAddress.ToString());
            logMessage.AddItem("pSelf", pSelf.ToString());
            logMessage.AddItem("memoryAddress", string.Format("0x{0:X8}", memoryAddress));
            logMessage.AddItem("pBytesArray", pBytesArray.ToHex(""));
            logMessage.AddItem("dataSize", dataSize.ToString());
            return logMessage;
        }
        
        /// <summary>
        /// Takes the result as an argument, so it can log it without reading ReturnValue.
        /// </summary>
        public static APhySdkResponseLogMessage CreateResponseLogMessageStatic(CyletraReturnEnum @return, AcmpEepromAddress pSelfAddress, IntPtr pSelf, uint memoryAddress, byte[] pBytesArray, uint dataSize)
        {
            var logMessage = new APhySdkResponseLogMessage(@"va7031_acmp_read_eeprom");
            logMessage.AddItem("return", @return.ToString());
            logMessage.AddItem("address", pSelfAddress.ToString());
            logMessage.AddItem("pSelf", pSelf.ToString());
            logMessage.AddItem("memoryAddress", string.Format("0x{0:X8}", memoryAddress));
            logMessage.AddItem("pBytesArray", pBytesArray.ToHex(""));
            logMessage.AddItem("dataSize", dataSize.ToString());
            return logMessage;
        }
    }

    /// <summary>
    /// Has the same payload layout, size check and logging order as the read class; it differs only
    /// in the native function it calls and the name it logs.
    /// </summary>
    public class va7031_acmp_write_eeprom : APhySdkAcmpEepromMessage, IAcmpEepromHandleMessage
    {
        public uint memoryAddress;
        public byte[] pBytesArray;
        public uint dataSize;

        public override string FunctionName => @"va7031_acmp_write_eeprom";
        public override Type ReturnType => typeof(CyletraReturnEnum);
        public CyletraReturnEnum @return { get => (CyletraReturnEnum)ReturnValue; set => ReturnValue = value; }
        public AcmpEepromAddress pSelfAddress  { get => new AcmpEepromAddress(logical, physical, eeprom); }
        public IntPtr pSelf  { get => Handle; set => Handle = value; }

        protected override void SerializePayload(List<byte> bytes)
        {
            // The order must stay handle, memoryAddress, pBytesArray, dataSize, the same order
            // DeserializePayload reads back.
            SerializeValue(bytes, typeof(IntPtr), pSelf);
            SerializeValue(bytes, typeof(uint), memoryAddress);
            SerializeValue(bytes, typeof(byte[]), pBytesArray);
            SerializeValue(bytes, typeof(uint), dataSize);
        }

        protected override void DeserializePayload(ByteReader reader)
        {
            pSelf = (IntPtr)DeserializeValue(reader, typeof(IntPtr));
            memoryAddress = (uint)DeserializeValue(reader, typeof(uint));
            pBytesArray = (byte[])DeserializeValue(reader, typeof(byte[]));
            dataSize = (uint)DeserializeValue(reader, typeof(uint));
        }

        public override void InvokeFunction()
        {
            // Same bound as the read class: an 8-byte buffer allows dataSize 0 through 8, and a
            // null buffer allows only 0.
            if (dataSize > (pBytesArray == null ? 0u : (uint)pBytesArray.Length))
            {
                throw new ArgumentOutOfRangeException(nameof(dataSize));
            }
            // The request entry logs the whole buffer before the call, so it records every byte
            // passed, including any bytes beyond dataSize.
            if (CommunicationOptions.APhySdkFunctionsLoggingEnabled)
            {
                var logMessage = CreateRequestLogMessageStatic(libvalens_aphy.GetAcmpEepromAddressByHandle(pSelf), pSelf, memoryAddress, pBytesArray, dataSize);
                Logs.Default.Info(logMessage);
            }
            // The array is handed over as it is, together with dataSize; the result is boxed into
            // ReturnValue through the @return setter.
            @return = libvalens_aphy.va7031_acmp_write_eeprom(pSelf, memoryAddress, pBytesArray, dataSize);
            if (CommunicationOptions.APhySdkFunctionsLoggingEnabled)
            {
                // Built after the call from the same argument values, plus the result, with the
                // address looked up from the handle again.
                var logMessage = CreateResponseLogMessageStatic(@return, libvalens_aphy.GetAcmpEepromAddressByHandle(pSelf), pSelf, memoryAddress, pBytesArray, dataSize);
                Logs.Default.Info(logMessage);
            }
        }

        public override APhySdkRequestLogMessage CreateRequestLogMessage()
        {
            var logMessage = new APhySdkRequestLogMessage(FunctionName);
            logMessage.AddItem("address", pSelfAddress.ToString());
            logMessage.AddItem("pSelf", pSelf.ToString());
            logMessage.AddItem("memoryAddress", string.Format("0x{0:X8}", memoryAddress));
            logMessage.AddItem("pBytesArray", pBytesArray.ToHex(""));
            logMessage.AddItem("dataSize", dataSize.ToString());
            return logMessage;
        }
        
        public override APhySdkResponseLogMessage CreateResponseLogMessage()
        {
            var logMessage = new APhySdkResponseLogMessage(FunctionName);
            // Reading @return unboxes ReturnValue, so this builder is only usable after a result
            // has been stored.
            logMessage.AddItem("return", @return.ToString());
            logMessage.AddItem("address", pSelfAddress.ToString());
            logMessage.AddItem("pSelf", pSelf.ToString());
            logMessage.AddItem("memoryAddress", string.Format("0x{0:X8}", memoryAddress));
            logMessage.AddItem("pBytesArray", pBytesArray.ToHex(""));
            logMessage.AddItem("dataSize", dataSize.ToString());
            return logMessage;
        }
        
        public static APhySdkRequestLogMessage CreateRequestLogMessageStatic(AcmpEepromAddress pSelfAddress, IntPtr pSelf, uint memoryAddress, byte[] pBytesArray, uint dataSize)
        {
            var logMessage = new APhySdkRequestLogMessage(@"va7031_acmp_write_eeprom");
            logMessage.AddItem("address", pSelfAddress.ToString());
            logMessage.AddItem("pSelf", pSelf.ToString());
            logMessage.AddItem("memoryAddress", string.Format("0x{0:X8}", memoryAddress));
            logMessage.AddItem("pBytesArray", pBytesArray.ToHex(""));
            logMessage.AddItem("dataSize", dataSize.ToString());
            return logMessage;
        }
        
        public static APhySdkResponseLogMessage CreateResponseLogMessageStatic(CyletraReturnEnum @return, AcmpEepromAddress pSelfAddress, IntPtr pSelf, uint memoryAddress, byte[] pBytesArray, uint dataSize)
        {
            var logMessage = new APhySdkResponseLogMessage(@"va7031_acmp_write_eeprom");
            logMessage.AddItem("return", @return.ToString());
            logMessage.AddItem("address", pSelfAddress.ToString());
            logMessage.AddItem("pSelf", pSelf.ToString());
            logMessage.AddItem("memoryAddress", string.Format("0x{0:X8}", memoryAddress));
            logMessage.AddItem("pBytesArray", pBytesArray.ToHex(""));
            logMessage.AddItem("dataSize", dataSize.ToString());
            return logMessage;
        }
    }

    /// <summary>
    /// Derives from APhySdkMessage and has no handle or address members, unlike the other classes
    /// here. All six arguments travel in the payload, and the IntPtr returned by the native
    /// function is kept as the result.
    /// </summary>
    public class aphy_native_create : APhySdkMessage
    {
        /// <summary>
        /// Logged in double quotes, or as a bare null when null, so a null name and a name spelled
        /// null can be told apart.
        /// </summary>
        public string i2cDevName;
        /// <summary>
        /// Logged as two upper-case hex digits, so 10 appears as 0x0A.
        /// </summary>
        public byte logAddr;
        public byte phyAddr;
        /// <summary>
        /// Logged in decimal and passed on unchanged; no range check is made here.
        /// </summary>
        public ushort i2cRate;
        public string spiDevName;
        public ushort spiRate;

        public override string FunctionName => @"aphy_native_create";
        public override Type ReturnType => typeof(IntPtr);
        /// <summary>
        /// Unboxes ReturnValue to IntPtr, so it must only be read after InvokeFunction or
        /// deserialization has stored a value there.
        /// </summary>
        public IntPtr @return { get => (IntPtr)ReturnValue; set => ReturnValue = value; }

        protected override void SerializePayload(List<byte> bytes)
        {
            // The order i2cDevName, logAddr, phyAddr, i2cRate, spiDevName, spiRate is also the
            // order of the native call's arguments and of the log items. DeserializePayload must
            // follow it exactly.
            SerializeValue(bytes, typeof(string), i2cDevName);
            SerializeValue(bytes, typeof(byte), logAddr);
            SerializeValue(bytes, typeof(byte), phyAddr);
            SerializeValue(bytes, typeof(ushort), i2cRate);
            SerializeValue(bytes, typeof(string), spiDevName);
            SerializeValue(bytes, typeof(ushort), spiRate);
        }

        protected override void DeserializePayload(ByteReader reader)
        {
            // Two strings and four numbers are read back in the order they were written; a
            // mismatch would shift every value after it.
            i2cDevName = (string)DeserializeValue(reader, typeof(string));
            logAddr = (byte)DeserializeValue(reader, typeof(byte));
            phyAddr = (byte)DeserializeValue(reader, typeof(byte));
            i2cRate = (ushort)DeserializeValue(reader, typeof(ushort));
            spiDevName = (string)DeserializeValue(reader, typeof(string));
            spiRate = (ushort)DeserializeValue(reader, typeof(ushort));
        }

        public override void InvokeFunction()
        {
            // No address lookup is made, because this message carries no handle; the entry holds
            // only the arguments.
            if (CommunicationOptions.APhySdkFunctionsLoggingEnabled)
            {
                var logMessage = CreateRequestLogMessageStatic(i2cDevName, logAddr, phyAddr, i2cRate, spiDevName, spiRate);
                Logs.Default.Info(logMessage);
            }
            // The returned IntPtr is boxed into ReturnValue through the @return setter.
            @return = libvalens_aphy.aphy_native_create(i2cDevName, logAddr, phyAddr, i2cRate, spiDevName, spiRate);
            if (CommunicationOptions.APhySdkFunctionsLoggingEnabled)
            {
                // The result is passed in first, so the response entry lists it before the six
                // arguments.
                var logMessage = CreateResponseLogMessageStatic(@return, i2cDevName, logAddr, phyAddr, i2cRate, spiDevName, spiRate);
                Logs.Default.Info(logMessage);
            }
        }

        public override APhySdkRequestLogMessage CreateRequestLogMessage()
        {
            var logMessage = new APhySdkRequestLogMessage(FunctionName);
            
            // The ternary keeps the log readable for null: a name x is logged with quotes around
            // it, while null is logged without quotes.
            logMessage.AddItem("i2cDevName", i2cDevName != null ? $"\"{i2cDevName}\"" : "null");
            logMessage.AddItem("logAddr", string.Format("0x{0:X2}", logAddr));
            logMessage.AddItem("phyAddr", string.Format("0x{0:X2}", phyAddr));
            logMessage.AddItem("i2cRate", i2cRate.ToString());
            logMessage.AddItem("spiDevName", spiDevName != null ? $"\"{spiDevName}\"" : "null");
            logMessage.AddItem("spiRate", spiRate.ToString());
            return logMessage;
        }
        
        public override APhySdkResponseLogMessage CreateResponseLogMessage()
        {
            var logMessage = new APhySdkResponseLogMessage(FunctionName);
            
            logMessage.AddItem("return", @return.ToString());
            logMessage.AddItem("i2cDevName", i2cDevName != null ? $"\"{i2cDevName}\"" : "null");
            logMessage.AddItem("logAddr", string.Format("0x{0:X2}", logAddr));
            logMessage.AddItem("phyAddr", string.Format("0x{0:X2}", phyAddr));
            logMessage.AddItem("i2cRate", i2cRate.ToString());
            logMessage.AddItem("spiDevName", spiDevName != null ? $"\"{spiDevName}\"" : "null");
            logMessage.AddItem("spiRate", spiRate.ToString());
            return logMessage;
        }
        
        public static APhySdkRequestLogMessage CreateRequestLogMessageStatic(string i2cDevName, byte logAddr, byte phyAddr, ushort i2cRate, string spiDevName, ushort spiRate)
        {
            var logMessage = new APhySdkRequestLogMessage(@"aphy_native_create");
            logMessage.AddItem("i2cDevName", i2cDevName != null ? $"\"{i2cDevName}\"" : "null");
            logMessage.AddItem("logAddr", string.Format("0x{0:X2}", logAddr));
            logMessage.AddItem("phyAddr", string.Format("0x{0:X2}", phyAddr));
            logMessage.AddItem("i2cRate", i2cRate.ToString());
            logMessage.AddItem("spiDevName", spiDevName != null ? $"\"{spiDevName}\"" : "null");
            logMessage.AddItem("spiRate", spiRate.ToString());
            return logMessage;
        }
        
        public static APhySdkResponseLogMessage CreateResponseLogMessageStatic(IntPtr @return, string i2cDevName, byte logAddr, byte phyAddr, ushort i2cRate, string spiDevName, ushort spiRate)
        {
            var logMessage = new APhySdkResponseLogMessage(@"aphy_native_create");
            logMessage.AddItem("return", @return.ToString());
            logMessage.AddItem("i2cDevName", i2cDevName != null ? $"\"{i2cDevName}\"" : "null");
            logMessage.AddItem("logAddr", string.Format("0x{0:X2}", logAddr));
            logMessage.AddItem("phyAddr", string.Format("0x{0:X2}", phyAddr));
            logMessage.AddItem("i2cRate", i2cRate.ToString());
            logMessage.AddItem("spiDevName", spiDevName != null ? $"\"{spiDevName}\"" : "null");
            logMessage.AddItem("spiRate", spiRate.ToString());
            return logMessage;
        }
    }

    /// <summary>
    /// Takes a single handle like the EEPROM destroy class, but derives from APhySdkAcmpMessage.
    /// Its address is an AcmpAddress built from logical and physical only, and it is looked up
    /// through the fifo address function.
    /// </summary>
    public class aphy_native_destroy : APhySdkAcmpMessage, IAcmpFifoHandleMessage
    {
        public override string FunctionName => @"aphy_native_destroy";
        public override Type ReturnType => typeof(void);
        
        /// <summary>
        /// Built from the base fields logical and physical on every read; there is no eeprom part,
        /// unlike the EEPROM classes.
        /// </summary>
        public AcmpAddress pHandleAddress  { get => new AcmpAddress(logical, physical); }
        /// <summary>
        /// pHandle is only another name for the base Handle, so it is the value serialized and
        /// passed to the native call.
        /// </summary>
        public IntPtr pHandle  { get => Handle; set => Handle = value; }

        protected override void SerializePayload(List<byte> bytes)
        {
            SerializeValue(bytes, typeof(IntPtr), pHandle);
        }

        protected override void DeserializePayload(ByteReader reader)
        {
            pHandle = (IntPtr)DeserializeValue(reader, typeof(IntPtr));
        }

        public override void InvokeFunction()
        {
            if (CommunicationOptions.APhySdkFunctionsLoggingEnabled)
            {
                // The address comes from GetAcmpFifoAddressByHandle, not from pHandleAddress.
                var logMessage = CreateRequestLogMessageStatic(libvalens_aphy.GetAcmpFifoAddressByHandle(pHandle), pHandle);
                Logs.Default.Info(logMessage);
            }
            // No result is kept because ReturnType is void, so the response entry carries only the
            // address and the handle.
            libvalens_aphy.aphy_native_destroy(pHandle);
            if (CommunicationOptions.APhySdkFunctionsLoggingEnabled)
            {
                // The address is looked up from the handle again after the native call has run.
                var logMessage = CreateResponseLogMessageStatic(libvalens_aphy.GetAcmpFifoAddressByHandle(pHandle), pHandle);
                Logs.Default.Info(logMessage);
            }
        }

        public override APhySdkRequestLogMessage CreateRequestLogMessage()
        {
            var logMessage = new APhySdkRequestLogMessage(FunctionName);
            logMessage.AddItem("address", pHandleAddress.ToString());
            logMessage.AddItem("pHandle", pHandle.ToString());
            return logMessage;
        }
        
        public override APhySdkResponseLogMessage CreateResponseLogMessage()
        {
            var logMessage = new APhySdkResponseLogMessage(FunctionName);
            logMessage.AddItem("address", pHandleAddress.ToString());
            logMessage.AddItem("pHandle", pHandle.ToString());
            return logMessage;
        }
        
        public static APhySdkRequestLogMessage CreateRequestLogMessageStatic(AcmpAddress pHandleAddress, IntPtr pHandle)
        {
            var logMessage = new APhySdkRequestLogMessage(@"aphy_native_destroy");
            logMessage.AddItem("address", pHandleAddress.ToString());
            logMessage.AddItem("pHandle", pHandle.ToString());
            return logMessage;
        }
        
        public static APhySdkResponseLogMessage CreateResponseLogMessageStatic(AcmpAddress pHandleAddress, IntPtr pHandle)
        {
            var logMessage = new APhySdkResponseLogMessage(@"aphy_native_destroy");
            logMessage.AddItem("address", pHandleAddress.ToString());
            logMessage.AddItem("pHandle", pHandle.ToString());
            return logMessage;
        }
    }

    /// <summary>
    /// Has the same single-handle payload and fifo address lookup as aphy_native_destroy, but the
    /// native call returns an int, which is kept as the result and logged in decimal.
    /// </summary>
    public class va70xx_native_fifo_init : APhySdkAcmpMessage, IAcmpFifoHandleMessage
    {
        public override string FunctionName => @"va70xx_native_fifo_init";
        public override Type ReturnType => typeof(int);
        /// <summary>
        /// Unboxes ReturnValue to int, so reading it before InvokeFunction or deserialization has
        /// stored a value fails the cast.
        /// </summary>
        public int @return { get => (int)ReturnValue; set => ReturnValue = value; }
        public AcmpAddress pHandleAddress  { get => new AcmpAddress(logical, physical); }
        public IntPtr pHandle  { get => Handle; set => Handle = value; }

        protected override void SerializePayload(List<byte> bytes)
        {
            // The handle is the only payload value, matching the single read in
            // DeserializePayload.
            SerializeValue(bytes, typeof(IntPtr), pHandle);
        }

        protected override void DeserializePayload(ByteReader reader)
        {
            pHandle = (IntPtr)DeserializeValue(reader, typeof(IntPtr));
        }

        public override void InvokeFunction()
        {
            if (CommunicationOptions.APhySdkFunctionsLoggingEnabled)
            {
                var logMessage = CreateRequestLogMessageStatic(libvalens_aphy.GetAcmpFifoAddressByHandle(pHandle), pHandle);
                Logs.Default.Info(logMessage);
            }
            // The int result is boxed into ReturnValue through the @return setter before the
            // response entry reads it.
            @return = libvalens_aphy.va70xx_native_fifo_init(pHandle);
            if (CommunicationOptions.APhySdkFunctionsLoggingEnabled)
            {
                var logMessage = CreateResponseLogMessageStatic(@return, libvalens_aphy.GetAcmpFifoAddressByHandle(pHandle), pHandle);
                Logs.Default.Info(logMessage);
            }
        }

        public override APhySdkRequestLogMessage CreateRequestLogMessage()
        {
            var logMessage = new APhySdkRequestLogMessage(FunctionName);
            logMessage.AddItem("address", pHandleAddress.ToString());
            logMessage.AddItem("pHandle", pHandle.ToString());
            return logMessage;
        }
        
        public override APhySdkResponseLogMessage CreateResponseLogMessage()
        {
            var logMessage = new APhySdkResponseLogMessage(FunctionName);
            // Reads @return, so this instance builder needs ReturnValue already set, unlike the
            // request builder.
            logMessage.AddItem("return", @return.ToString());
            logMessage.AddItem("address", pHandleAddress.ToString());
            logMessage.AddItem("pHandle", pHandle.ToString());
            return logMessage;
        }
        
        public static APhySdkRequestLogMessage CreateRequestLogMessageStatic(AcmpAddress pHandleAddress, IntPtr pHandle)
        {
            var logMessage = new APhySdkRequestLogMessage(@"va70xx_native_fifo_init");
            logMessage.AddItem("address", pHandleAddress.ToString());
            logMessage.AddItem("pHandle", pHandle.ToString());
            return logMessage;
        }
        
        /// <summary>
        /// Takes the result as its first parameter, and it is logged first, ahead of the address
        /// and the handle.
        /// </summary>
        public static APhySdkResponseLogMessage CreateResponseLogMessageStatic(int @return, AcmpAddress pHandleAddress, IntPtr pHandle)
        {
            var logMessage = new APhySdkResponseLogMessage(@"va70xx_native_fifo_init");
            logMessage.AddItem("return", @return.ToString());
            logMessage.AddItem("address", pHandleAddress.ToString());
            logMessage.AddItem("pHandle", pHandle.ToString());
            return logMessage;
        }
    }

    /// <summary>
    /// Has the same shape as aphy_native_destroy: one handle out and back, no result, and an
    /// address looked up from the handle before and after the native call.
    /// </summary>
    public class va70xx_native_fifo_destroy : APhySdkAcmpMessage, IAcmpFifoHandleMessage
    {
        public override string FunctionName => @"va70xx_native_fifo_destroy";
        public override Type ReturnType => typeof(void);
        
        public AcmpAddress pHandleAddress  { get => new AcmpAddress(logical, physical); }
        /// <summary>
        /// Setting pHandle sets the base Handle, which is what SerializePayload writes and
        /// InvokeFunction passes on.
        /// </summary>
        public IntPtr pHandle  { get => Handle; set => Handle = value; }

        protected override void SerializePayload(List<byte> bytes)
        {
            SerializeValue(bytes, typeof(IntPtr), pHandle);
        }

        protected override void DeserializePayload(ByteReader reader)
        {
            pHandle = (IntPtr)DeserializeValue(reader, typeof(IntPtr));
        }

        public override void InvokeFunction()
        {
            if (CommunicationOptions.APhySdkFunctionsLoggingEnabled)
            {
                var logMessage = CreateRequestLogMessageStatic(libvalens_aphy.GetAcmpFifoAddressByHandle(pHandle), pHandle);
                Logs.Default.Info(logMessage);
            }
            // ReturnType is void, so nothing is stored, and the response entry has only the
            // address and the handle items.
            libvalens_aphy.va70xx_native_fifo_destroy(pHandle);
            if (CommunicationOptions.APhySdkFunctionsLoggingEnabled)
            {
                // The fifo address is looked up from the handle once more, after the native call
                // has run.
                var logMessage = CreateResponseLogMessageStatic(libvalens_aphy.GetAcmpFifoAddressByHandle(pHandle), pHandle);
                Logs.Default.Info(logMessage);
            }
        }

        public override APhySdkRequestLogMessage CreateRequestLogMessage()
        {
            var logMessage = new APhySdkRequestLogMessage(FunctionName);
            logMessage.AddItem("address", pHandleAddress.ToString());
            logMessage.AddItem("pHandle", pHandle.ToString());
            return logMessage;
        }
        
        public override APhySdkResponseLogMessage CreateResponseLogMessage()
        {
            var logMessage = new APhySdkResponseLogMessage(FunctionName);
            logMessage.AddItem("address", pHandleAddress.ToString());
            logMessage.AddItem("pHandle", pHandle.ToString());
            return logMessage;
        }
        
        public static APhySdkRequestLogMessage CreateRequestLogMessageStatic(AcmpAddress pHandleAddress, IntPtr pHandle)
        {
            var logMessage = new APhySdkRequestLogMessage(@"va70xx_native_fifo_destroy");
            logMessage.AddItem("address", pHandleAddress.ToString());
            logMessage.AddItem("pHandle", pHandle.ToString());
            return logMessage;
        }
        
        public static APhySdkResponseLogMessage CreateResponseLogMessageStatic(AcmpAddress pHandleAddress, IntPtr pHandle)
        {
            var logMessage = new APhySdkResponseLogMessage(@"va70xx_native_fifo_destroy");
            logMessage.AddItem("address", pHandleAddress.ToString());
            logMessage.AddItem("pHandle", pHandle.ToString());
            return logMessage;
        }
    }
}
