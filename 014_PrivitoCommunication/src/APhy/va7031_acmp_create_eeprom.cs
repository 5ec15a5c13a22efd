/*
 * Wraps libvalens_aphy.va7031_acmp_create_eeprom, passing a device name, logical and physical
 * addresses, an EEPROM address and an I2C host rate, and keeping the IntPtr it returns. Unlike the
 * register messages, it derives from APhySdkMessage and takes no handle in, so nothing is looked
 * up before the call and its log entries use the message's own fields. The payload methods move
 * the five inputs in a fixed order. InvokeFunction stores the result in ReturnValue and logs
 * before and after the call when APhySdkFunctionsLoggingEnabled is set.
 */
using System;
using System.Collections.Generic;
using Privito.Common;
using Privito.Common.Bytes;

namespace Privito.Communication.APhy
{
    public class va7031_acmp_create_eeprom : APhySdkMessage
    {
        public override string FunctionName { get => "va7031_acmp_create_eeprom"; }
        public override Type ReturnType => typeof(IntPtr);

        public IntPtr @return
        {
            get => (IntPtr)ReturnValue;
            set => ReturnValue = value;
        }

        /// <summary>
        /// Logged in double quotes, or as the bare word null when unset, so an empty name and a
        /// missing one look different in the log.
        /// </summary>
        public string devName;
        public byte logicalAddr;
        public byte physicalAddr;
        public byte eepromAddress;
        public ushort i2cHostRate;

        protected override void SerializePayload(List<byte> bytes)
        {
            // The string goes first, then the three bytes and the ushort; DeserializePayload reads
            // in the same order, so any reordering must be made in both.
            SerializeValue(bytes, typeof(string), devName);
            SerializeValue(bytes, typeof(byte), logicalAddr);
            SerializeValue(bytes, typeof(byte), physicalAddr);
            SerializeValue(bytes, typeof(byte), eepromAddress);
            SerializeValue(bytes, typeof(ushort), i2cHostRate);
        }

        protected override void DeserializePayload(ByteReader reader)
        {
            devName = (string)DeserializeValue(reader, typeof(string));
            logicalAddr = (byte)DeserializeValue(reader, typeof(byte));
            physicalAddr = (byte)DeserializeValue(reader, typeof(byte));
            eepromAddress = (byte)DeserializeValue(reader, typeof(byte));
            i2cHostRate = (ushort)DeserializeValue(reader, typeof(ushort));
        }

        public override void InvokeFunction()
        {
            if (CommunicationOptions.APhySdkFunctionsLoggingEnabled)
            {
                var requestLogMessage = CreateRequestLogMessageStatic(devName, logicalAddr, physicalAddr, eepromAddress, i2cHostRate);
                Logs.Default.Info(requestLogMessage);
            }

            // Arguments go to the native call in the same order the payload carries them.
            @return = libvalens_aphy.va7031_acmp_create_eeprom(devName, logicalAddr, physicalAddr, eepromAddress, i2cHostRate);

            if (CommunicationOptions.APhySdkFunctionsLoggingEnabled)
            {
                // The response entry gets the returned IntPtr together with the same inputs, so
                // each logged result sits next to the values that produced it.
                var responseLogMessage = CreateResponseLogMessageStatic(@return, devName, logicalAddr, physicalAddr, eepromAddress, i2cHostRate);
                Logs.Default.Info(responseLogMessage);
            }
        }

        public override APhySdkRequestLogMessage CreateRequestLogMessage()
        {
            var requestLogMessage = new APhySdkRequestLogMessage("va7031_acmp_create_eeprom");

            requestLogMessage.AddItem("devName", devName != null ? $"\"{devName}\"" : "null");
            // X2 pads each byte to two hex digits, so 5 logs as 0x05, while i2cHostRate is written
            // in decimal, so 400 logs as 400.
            requestLogMessage.AddItem("logicalAddr", $"0x{logicalAddr:X2}");
            requestLogMessage.AddItem("physicalAddr", $"0x{physicalAddr:X2}");
            requestLogMessage.AddItem("eepromAddress", $"0x{eepromAddress:X2}");
            requestLogMessage.AddItem("i2cHostRate", $"{i2cHostRate}");

            return requestLogMessage;
        }

        public override APhySdkResponseLogMessage CreateResponseLogMessage()
        {
            var responseLogMessage = new APhySdkResponseLogMessage("va7031_acmp_create_eeprom");

            // An IntPtr interpolates as its decimal numeric value, so a zero result logs as 0.
            responseLogMessage.AddItem("return", $"{@return}");
            responseLogMessage.AddItem("devName", devName != null ? $"\"{devName}\"" : "null");
            responseLogMessage.AddItem("logicalAddr", $"0x{logicalAddr:X2}");
            responseLogMessage.AddItem("physicalAddr", $"0x{physicalAddr:X2}");
            responseLogMessage.AddItem("eepromAddress", $"0x{eepromAddress:X2}");
            responseLogMessage.AddItem("i2cHostRate", $"{i2cHostRate}");

            return responseLogMessage;
        }

        public static APhySdkRequestLogMessage CreateRequestLogMessageStatic(string devName, byte logicalAddr, byte physicalAddr, byte eepromAddress, ushort i2cHostRate)
        {
            var requestLogMessage = new APhySdkRequestLogMessage("va7031_acmp_create_eeprom");

            requestLogMessage.AddItem("devName", devName != null ? $"\"{devName}\"" : "null");
            requestLogMessage.AddItem("logicalAddr", $"0x{logicalAddr:X2}");
            requestLogMessage.AddItem("physicalAddr", $"0x{physicalAddr:X2}");
            requestLogMessage.AddItem("eepromAddress", $"0x{eepromAddress:X2}");
            requestLogMessage.AddItem("i2cHostRate", $"{i2cHostRate}");

            return requestLogMessage;
        }

        public static APhySdkResponseLogMessage CreateResponseLogMessageStatic(IntPtr @return, string devName, byte logicalAddr, byte physicalAddr, byte eepromAddress, ushort i2cHostRate)
        {
            var responseLogMessage = new APhySdkResponseLogMessage("va7031_acmp_create_eeprom");

            responseLogMessage.AddItem("return", $"{@return}");
            responseLogMessage.AddItem("devName", devName != null ? $"\"{devName}\"" : "null");
            responseLogMessage.AddItem("logicalAddr", $"0x{logicalAddr:X2}");
            responseLogMessage.AddItem("physicalAddr", $"0x{physicalAddr:X2}");
            responseLogMessage.AddItem("eepromAddress", $"0x{eepromAddress:X2}");
            responseLogMessage.AddItem("i2cHostRate", $"{i2cHostRate}");

            return responseLogMessage;
        }

    }
}
