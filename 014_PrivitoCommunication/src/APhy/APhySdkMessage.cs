/*
 * Defines the byte layout and type dispatch for A-PHY SDK calls. Each concrete message carries a
 * function name, a return type and arguments, and converts to and from a buffer laid out as
 * header, payload, then return value. Serialize and Deserialize call the virtual header and
 * payload hooks in the same order. Create peeks at the version and function name to pick the
 * concrete class through CreateInner, rewinds, and lets that class parse the whole buffer.
 * ThrowIfReturnValueIsNegative hands the decoded return value to APhySdk, and Validate round-trips
 * a default instance of each listed message.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Privito.Common.Bytes;

namespace Privito.Communication.APhy
{
    /// <summary>
    /// Base of every message class that CreateInner builds. Subclasses supply FunctionName and
    /// ReturnType and override the header and payload hooks to add their own fields.
    /// </summary>
    public abstract class APhySdkMessage
    {

        /// <summary>
        /// Written as a zero-terminated ASCII string in the header and compared again on
        /// deserialize, so it must equal the key used for the class in CreateInner.
        /// </summary>
        public abstract string FunctionName { get; }

        /// <summary>
        /// Chooses how the trailing return value is written and read. typeof(void) means the buffer
        /// ends after the payload.
        /// </summary>
        public abstract Type ReturnType { get; }

        /// <summary>
        /// ValidateVersion accepts only 0, so a message with any other Version serializes but
        /// cannot be read back.
        /// </summary>
        public uint Version { get; set; }

        /// <summary>
        /// Boxed return value. Deserialize fills it when ReturnType is not void, and
        /// ThrowIfReturnValueIsNegative casts it back to ReturnType.
        /// </summary>
        public object ReturnValue { get; set; }

        public IntPtr Handle { get; set; }

        public abstract void InvokeFunction();


        public abstract APhySdkRequestLogMessage CreateRequestLogMessage();

        public abstract APhySdkResponseLogMessage CreateResponseLogMessage();


        #region Serialize

        /// <summary>
        /// Builds the buffer in layout order: the header (version, function name, then any subclass
        /// header fields), the subclass payload, and the return value if there is one.
        /// </summary>
        public byte[] Serialize()
        {
            var bytes = new List<byte>();
            SerializeHeader(bytes);
            SerializePayload(bytes);
            // A missing return value is replaced by a default instance of ReturnType, for example
            // 0 for an int return, so a request that has not run yet still has a complete layout.
            if (ReturnType != typeof(void))
                SerializeValue(bytes, ReturnType, ReturnValue ?? Activator.CreateInstance(ReturnType));
            return bytes.ToArray();
        }

        /// <summary>
        /// Overrides must call this first and append after it, because DeserializeHeader reads the
        /// version and name before any subclass fields.
        /// </summary>
        protected virtual void SerializeHeader(List<byte> bytes)
        {
            bytes.AddRange(ByteConverter.GetBytes(Version));
            // The trailing 0 byte marks the end of the name for ReadNullTerminatedString. For
            // example, "acmp_read" becomes 9 ASCII bytes followed by a 0.
            bytes.AddRange(Encoding.ASCII.GetBytes(FunctionName).Concat(new byte[] { 0 }));
        }

        protected virtual void SerializePayload(List<byte> bytes)
        {
        }

        /// <summary>
        /// Encodes one typed value. Variable-size types get an explicit count or terminator so that
        /// DeserializeValue knows where each one ends. All other types go to ByteConverter.
        /// </summary>
        protected void SerializeValue(List<byte> bytes, Type type, object value)
        {
            if (type == typeof(string))
            {
                // A null string is written as just the 0 terminator, the same as an empty string.
                // ASCII encoding turns non-ASCII characters into '?'.
                var x = (string)value ?? string.Empty;
                bytes.AddRange(Encoding.ASCII.GetBytes(x).Concat(new byte[] { 0 }));
            }
            else if (type == typeof(byte[]))
            {
                // A byte array is written as an int length followed by the raw bytes. A null array
                // is written as length 0.
                var x = (byte[])value ?? new byte[0];
                bytes.AddRange(ByteConverter.GetBytes(x.Length));
                bytes.AddRange(x);
            }
            else if (type == typeof(uint[]))
            {
                // The int count written first lets the reader size the array before it reads the
                // elements.
                var x = (uint[])value ?? new uint[0];
                bytes.AddRange(ByteConverter.GetBytes(x.Length));
                bytes.AddRange(x.SelectMany(y => ByteConverter.GetBytes(y)));
            }
            else if (type == typeof(RegInfo[]))
            {
                var x = (RegInfo[])value ?? new RegInfo[0];
                // Unlike the other arrays, the RegInfo count is a single byte, which matches
                // ReadByte in DeserializeValue. Each entry is its address followed by its value.
                bytes.Add((byte)x.Length);
                foreach (var x2 in x)
                {
                    bytes.AddRange(ByteConverter.GetBytes(x2.address));
                    bytes.AddRange(ByteConverter.GetBytes(x2.value));
                }
            }
            else if (type == typeof(I2cRegInfo[]))
            {
                var x = (I2cRegInfo[])value ?? new I2cRegInfo[0];
                // I2cRegInfo arrays use an int count but the same address-then-value entries as
                // RegInfo.
                bytes.AddRange(ByteConverter.GetBytes(x.Length));
                foreach (var x2 in x)
                {
                    bytes.AddRange(ByteConverter.GetBytes(x2.address));
                    bytes.AddRange(ByteConverter.GetBytes(x2.value));
                }
            }
            else
                bytes.AddRange(ByteConverter.GetBytes(type, value));
        }

        #endregion

        #region Deserialize

        /// <summary>
        /// Must read fields in the same order that Serialize wrote them. The header check throws if
        /// the buffer has the wrong version or belongs to another function.
        /// </summary>
        public void Deserialize(ByteReader reader)
        {
            DeserializeHeader(reader);
            DeserializePayload(reader);
            if (ReturnType != typeof(void))
                ReturnValue = reader.ReadType(ReturnType);
        }

        /// <summary>
        /// Throws for a version other than 0, or for a name that differs from FunctionName. This
        /// stops Create and Validate from accepting a buffer parsed by the wrong class.
        /// </summary>
        protected virtual void DeserializeHeader(ByteReader reader)
        {
            Version = reader.ReadUInt32();
            ValidateVersion(Version);
            var function = reader.ReadNullTerminatedString();
            if (function != FunctionName)
                throw new Exception("Unexpected function name. Expected: " + FunctionName + ". Actual: " + function + ".");
        }

        protected virtual void DeserializePayload(ByteReader reader)
        {
        }

        /// <summary>
        /// Reverses the length-prefixed layouts of SerializeValue. Each array is sized from its
        /// stored count before its elements are read.
        /// </summary>
        protected virtual object DeserializeValue(ByteReader reader, Type type)
        {
            if (type == typeof(string))
                return reader.ReadNullTerminatedString();
            else if (type == typeof(byte[]))
            {
                // The length comes first, so ReadBytes takes exactly that many of the following
                // bytes.
                var length = reader.ReadInt32();
                return reader.ReadBytes(length);
            }
            else if (type == typeof(uint[]))
            {
                var length = reader.ReadInt32();
                var values = new uint[length];
                for (var i = 0; i < length; i++)
                    values[i] = reader.ReadUInt32();
                return values;
            }
            else if (type == typeof(RegInfo[]))
            {
                // The one-byte count matches SerializeValue, so at most 255 entries are read back.
                var length = reader.ReadByte();
                var values = new RegInfo[length];
                for (var i = 0; i < length; i++)
                    values[i] = new RegInfo { address = reader.ReadUInt32(), value = reader.ReadUInt32() };
                return values;
            }
            else if (type == typeof(I2cRegInfo[]))
            {
                var length = reader.ReadInt32();
                var values = new I2cRegInfo[length];
                for (var i = 0; i < length; i++)
                    values[i] = new I2cRegInfo { address = reader.ReadUInt32(), value = reader.ReadUInt32() };
                return values;
            }
            else
                return reader.ReadType(type);
        }

        #endregion

        /// <summary>
        /// Passes the return value to the APhySdk.ValidateStatusCode overload for its type. Void
        /// returns are skipped, and any other return type, such as a string or an array, throws.
        /// </summary>
        public void ThrowIfReturnValueIsNegative()
        {
            if (ReturnType == typeof(void))
                return;
            if (ReturnType == typeof(NativeStatusEnum))
            {
                var x = (NativeStatusEnum)ReturnValue;
                APhySdk.ValidateStatusCode(FunctionName, x);
            }
            else if (ReturnType == typeof(FifoExchangeCodeEnum))
            {
                var x = (FifoExchangeCodeEnum)ReturnValue;
                APhySdk.ValidateStatusCode(FunctionName, x);
            }
            else if (ReturnType == typeof(CyletraReturnEnum))
            {
                var x = (CyletraReturnEnum)ReturnValue;
                APhySdk.ValidateStatusCode(FunctionName, x);
            }
            else if (ReturnType == typeof(int))
            {
                var x = (int)ReturnValue;
                APhySdk.ValidateStatusCode(FunctionName, x);
            }
            else
                throw new Exception($"Unsupported rettype: {ReturnType}.");
        }



        /// <summary>
        /// Catches every exception from Create. An empty buffer, an unknown function name, a bad
        /// version or a malformed body all give false with a null message.
        /// </summary>
        public static bool TryCreate(byte[] bytes, out APhySdkMessage message)
        {
            try
            {
                message = Create(bytes);
                return true;
            }
            catch
            {
                message = null;
                return false;
            }
        }

        /// <summary>
        /// Makes two passes over the buffer: a peek at the version and name to choose the class,
        /// then a full parse by that class.
        /// </summary>
        public static APhySdkMessage Create(byte[] bytes)
        {
            // Rejects null or empty input before reading, because the version needs at least some
            // bytes.
            if (bytes == null || bytes.Length == 0)
                throw new Exception("None empty byte array expected.");
            var reader = new ByteReader(bytes);
            var version = reader.ReadUInt32();
            ValidateVersion(version);
            var function = reader.ReadNullTerminatedString();
            // Rewinds to the start because Deserialize reads the version and name again through
            // DeserializeHeader. Without this, the reader would start inside the payload.
            reader.Reset();
            APhySdkMessage message = null;
            // CreateInner either assigns a message or throws, so message is not null after this
            // call.
            CreateInner(function, ref message);
            message.Deserialize(reader);
            return message;
        }

        /// <summary>
        /// Maps each function name on the wire to its message class. Each string here must match
        /// that class's FunctionName, or the header check in Deserialize throws.
        /// </summary>
        private static void CreateInner(string function, ref APhySdkMessage message)
        {
            switch (function)
            {
                case "privito_aphy_init": message = new privito_aphy_init(); break;
                case "privito_aphy_destroy": message = new privito_aphy_destroy(); break;
                case "i2c_get_or_create_adapter": message = new i2c_get_or_create_adapter(); break;
                case "i2c_destroy_adapter": message = new i2c_destroy_adapter(); break;
                case "i2c_adapter_read": message = new i2c_adapter_read(); break;
                case "i2c_adapter_write": message = new i2c_adapter_write(); break;
                case "i2c_adapter_write_read": message = new i2c_adapter_write_read(); break;
                case "i2c_adapter_write_read_err_is_possible": message = new i2c_adapter_write_read_err_is_possible(); break;
                case "i2c_adapter_read_regs": message = new i2c_adapter_read_regs(); break;
                case "i2c_adapter_write_regs": message = new i2c_adapter_write_regs(); break;
                case "i2c_get_baudrate": message = new i2c_get_baudrate(); break;
                case "acmp_get_or_create": message = new acmp_get_or_create(); break;
                case "acmp_get_or_create_auto": message = new acmp_get_or_create_auto(); break;
                case "acmp_destroy": message = new acmp_destroy(); break;
                case "acmp_read": message = new acmp_read(); break;
                case "acmp_write": message = new acmp_write(); break;
                case "acmp_read_acmd": message = new acmp_read_acmd(); break;
                case "acmp_write_acmd": message = new acmp_write_acmd(); break;
                case "acmp_read_fifo": message = new acmp_read_fifo(); break;
                case "acmp_write_fifo": message = new acmp_write_fifo(); break;
                case "acmp_read_rif_reg": message = new acmp_read_rif_reg(); break;
                case "acmp_read_rif_registers": message = new acmp_read_rif_registers(); break;
                case "acmp_write_rif_reg": message = new acmp_write_rif_reg(); break;
                case "acmp_read_acmd_reg": message = new acmp_read_acmd_reg(); break;
                case "acmp_write_acmd_reg": message = new acmp_write_acmd_reg(); break;
                case "va7031_acmp_create_eeprom": message = new va7031_acmp_create_eeprom(); break;
                case "va7031_acmp_init_eeprom": message = new va7031_acmp_init_eeprom(); break;
                case "va7031_acmp_destroy_eeprom": message = new va7031_acmp_destroy_eeprom(); break;
                case "va7031_acmp_read_eeprom": message = new va7031_acmp_read_eeprom(); break;
                case "va7031_acmp_write_eeprom": message = new va7031_acmp_write_eeprom(); break;
                case "aphy_native_create": message = new aphy_native_create(); break;
                case "aphy_native_destroy": message = new aphy_native_destroy(); break;
                case "va70xx_native_fifo_init": message = new va70xx_native_fifo_init(); break;
                case "va70xx_native_fifo_destroy": message = new va70xx_native_fifo_destroy(); break;
                case "va70xx_native_fifo_exchange": message = new va70xx_native_fifo_exchange(); break;
                case "run_sw_warm_reset_va70xx": message = new run_sw_warm_reset_va70xx(); break;
                default: throw new Exception("Unknown APhySdkFunction: " + function + ".");
            }
        }

        /// <summary>
        /// Self-test of the layouts: each listed message is serialized with default field values
        /// and read back, so a class whose reader and writer disagree throws here.
        /// </summary>
        public static void Validate()
        {
            ValidateInner();
        }

        private static void ValidateInner()
        {
            var x0 = new privito_aphy_init();
            var y0 = x0.Serialize();
            x0.Deserialize(new ByteReader(y0));

            var x1 = new privito_aphy_destroy();
            var y1 = x1.Serialize();
            x1.Deserialize(new ByteReader(y1));

            var x2 = new i2c_get_or_create_adapter();
            var y2 = x2.Serialize();
            x2.Deserialize(new ByteReader(y2));

            var x3 = new i2c_destroy_adapter();
            var y3 = x3.Serialize();
            x3.Deserialize(new ByteReader(y3));

            var x4 = new i2c_adapter_read();
            var y4 = x4.Serialize();
            x4.Deserialize(new ByteReader(y4));

            var x5 = new i2c_adapter_write();
            var y5 = x5.Serialize();
            x5.Deserialize(new ByteReader(y5));

            var x6 = new i2c_adapter_write_read();
            var y6 = x6.Serialize();
            x6.Deserialize(new ByteReader(y6));

            var x7 = new i2c_adapter_write_read_err_is_possible();
            var y7 = x7.Serialize();
            x7.Deserialize(new ByteReader(y7));

            var x8 = new i2c_adapter_read_regs();
            var y8 = x8.Serialize();
            x8.Deserialize(new ByteReader(y8));

            var x9 = new i2c_adapter_write_regs();
            var y9 = x9.Serialize();
            x9.Deserialize(new ByteReader(y9));

            var x10 = new i2c_get_baudrate();
            var y10 = x10.Serialize();
            x10.Deserialize(new ByteReader(y10));

            var x11 = new acmp_get_or_create();
            var y11 = x11.Serialize();
            x11.Deserialize(new ByteReader(y11));

            var x12 = new acmp_get_or_create_auto();
            var y12 = x12.Serialize();
            x12.Deserialize(new ByteReader(y12));

            var x13 = new acmp_destroy();
            var y13 = x13.Serialize();
            x13.Deserialize(new ByteReader(y13));

            var x14 = new acmp_read();
            var y14 = x14.Serialize();
            x14.Deserialize(new ByteReader(y14));

            var x15 = new acmp_write();
            var y15 = x15.Serialize();
            x15.Deserialize(new ByteReader(y15));

            var x16 = new acmp_read_acmd();
            var y16 = x16.Serialize();
            x16.Deserialize(new ByteReader(y16));

            var x17 = new acmp_write_acmd();
            var y17 = x17.Serialize();
            x17.Deserialize(new ByteReader(y17));

            var x18 = new acmp_read_fifo();
            var y18 = x18.Serialize();
            x18.Deserialize(new ByteReader(y18));

            var x19 = new acmp_write_fifo();
            var y19 = x19.Serialize();
            x19.Deserialize(new ByteReader(y19));

            var x20 = new acmp_read_rif_reg();
            var y20 = x20.Serialize();
            x20.Deserialize(new ByteReader(y20));

            var x21 = new acmp_read_rif_registers();
            var y21 = x21.Serialize();
            x21.Deserialize(new ByteReader(y21));

            var x22 = new acmp_write_rif_reg();
            var y22 = x22.Serialize();
            x22.Deserialize(new ByteReader(y22));

            var x23 = new acmp_read_acmd_reg();
            var y23 = x23.Serialize();
            x23.Deserialize(new ByteReader(y23));

            var x24 = new acmp_write_acmd_reg();
            var y24 = x24.Serialize();
            x24.Deserialize(new ByteReader(y24));

            var x25 = new va7031_acmp_create_eeprom();
            var y25 = x25.Serialize();
            x25.Deserialize(new ByteReader(y25));

            var x26 = new va7031_acmp_init_eeprom();
            var y26 = x26.Serialize();
            x26.Deserialize(new ByteReader(y26));

            var x27 = new va7031_acmp_destroy_eeprom();
            var y27 = x27.Serialize();
            x27.Deserialize(new ByteReader(y27));

            var x28 = new va7031_acmp_read_eeprom();
            var y28 = x28.Serialize();
            x28.Deserialize(new ByteReader(y28));

            var x29 = new va7031_acmp_write_eeprom();
            var y29 = x29.Serialize();
            x29.Deserialize(new ByteReader(y29));

            var x30 = new aphy_native_create();
            var y30 = x30.Serialize();
            x30.Deserialize(new ByteReader(y30));

            var x31 = new aphy_native_destroy();
            var y31 = x31.Serialize();
            x31.Deserialize(new ByteReader(y31));

            var x32 = new va70xx_native_fifo_init();
            var y32 = x32.Serialize();
            x32.Deserialize(new ByteReader(y32));

            var x33 = new va70xx_native_fifo_destroy();
            var y33 = x33.Serialize();
            x33.Deserialize(new ByteReader(y33));

            var x34 = new va70xx_native_fifo_exchange();
            var y34 = x34.Serialize();
            x34.Deserialize(new ByteReader(y34));

            var x35 = new run_sw_warm_reset_va70xx();
            var y35 = x35.Serialize();
            x35.Deserialize(new ByteReader(y35));
        }

        /// <summary>
        /// Only version 0 is accepted. Since uint cannot be negative, any nonzero value throws.
        /// </summary>
        private static void ValidateVersion(uint version)
        {
            if (version > 0)
                throw new Exception($"Unexpected format version: {version}.");
        }

    }
}
