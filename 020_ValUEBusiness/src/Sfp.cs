/*
 * Holds an SFP module's raw memory as two 128-byte pages and decodes named fields from it on
 * demand. Callers load bytes per field with AppendField; each property then looks up the field's
 * page, offset and length from its enum attribute, copies those bytes and hands them to that
 * field's parser. Bytes never loaded stay null, and reading a field that covers any of them
 * throws.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace ValUE.Business
{
    // https://en.wikipedia.org/wiki/Small_form-factor_pluggable_transceiver
    // 8472-2004 standard - https://shop.bsigroup.com/ProductDetail/?pid=000000000030116339
    // SFF-8472 Rev. 10.4
    public class Sfp
    {
        #region Parsers
        public interface IParser<TOut>
        {
            TOut Parse(byte[] rawData);
        }

        public class HexParser : IParser<string>
        {
            /// <summary>
            /// Gives dash-separated hex, for example bytes 01 02 03 become "01-02-03".
            /// </summary>
            public string Parse(byte[] rawData) => BitConverter.ToString(rawData);
        }

        public class TemperatureParser : IParser<float>
        {
            /// <summary>
            /// Big-endian signed value over 256, for example 0x19 0x80 gives 6528 / 256 = 25.5 and
            /// 0xFF 0x00 gives -1.0.
            /// </summary>
            public float Parse(byte[] rawData) => (((short)((rawData[0] << 8) | rawData[1])) / 256.0f);
        }

        public class TxRxPowerParser : IParser<float>
        {
            /// <summary>
            /// Big-endian unsigned count times 0.1 then divided by 1000, for example 0x13 0x88 is
            /// 5000, giving 0.5.
            /// </summary>
            public float Parse(byte[] rawData) => ((((ushort)((rawData[0] << 8) | rawData[1])) * 0.1f) / 1000);
        }

        public class BiasCurrentParser : IParser<float>
        {
            /// <summary>
            /// Big-endian unsigned count doubled, for example 0x0F 0xA0 is 4000, giving 8000.
            /// </summary>
            public float Parse(byte[] rawData) => (((ushort)((rawData[0] << 8) | rawData[1])) * 2.0f);
        }

        public class SfpDiagTypeParser : IParser<SfpDiagTypes>
        {
            public SfpDiagTypes Parse(byte[] rawData) => (SfpDiagTypes)rawData[0];
        }

        public class SfpIdentifierParser : IParser<SfpIdentifier>
        {
            public SfpIdentifier Parse(byte[] rawData) => (SfpIdentifier)rawData[0];
        }

        public class AsciiParser : IParser<string>
        {
            public string Parse(byte[] rawData)
            {
                // An all-zero field, or an empty one, reads as "unspecified"; otherwise the bytes
                // are decoded as is, including any padding.
                if (!rawData.All(b => b == 0))
                {
                    return Encoding.ASCII.GetString(rawData);
                }
                return "unspecified";
            }
        }
        #endregion
        /// <summary>
        /// The data length must equal the field's length exactly, and the field's page must be a
        /// key in _pages; later appends to the same field overwrite earlier bytes.
        /// </summary>
        public void AppendField(SfpField field, byte[] data)
        {
            if (data == null)
            {
                throw new ArgumentNullException("data");
            }
            var address = field.GetAddress();
            if (data.Length != address.Length)
            {
                throw new ArgumentException($"Data of size {address.Length} expected. Actual: {data.Length}");
            }
            var page = _pages[address.Page];
            for(var i =0; i < data.Length; ++i)
            {
                page[address.Offset + i] = data[i];
            }
        }

        public SfpIdentifier Identifier => Parse<SfpIdentifier>(SfpField.Identifier);
        public string VendorOui => Parse<string>(SfpField.VendorOui);
        public string VendorPn => Parse<string>(SfpField.VendorPn);
        public string VendorRev => Parse<string>(SfpField.VendorRev);
        public string VendorSn => Parse<string>(SfpField.VendorSn);
        public SfpDiagTypes DiagMonitoringType => Parse<SfpDiagTypes>(SfpField.DiagMonitoringType);
        public float Temperature => Parse<float>(SfpField.Temperature);
        public float TxBiasCurrent => Parse<float>(SfpField.TxBiasCurrent);
        public float TxPower => Parse<float>(SfpField.TxPower);
        public float RxPower => Parse<float>(SfpField.RxPower);

        private const int PAGE_SIZE = 128;
        /// <summary>
        /// Nullable bytes let Parse tell loaded bytes from ones never written.
        /// </summary>
        private Dictionary<SfpPage, byte?[]> _pages = new Dictionary<SfpPage, byte?[]>
        {
            { SfpPage.PAGE_A0h, new byte?[PAGE_SIZE]},
            { SfpPage.PAGE_A2h, new byte?[PAGE_SIZE]}
        };

        /// <summary>
        /// A new parser is built on each read, and TOut must match the parser's output type or the
        /// cast in CreateParser throws.
        /// </summary>
        private TOut Parse<TOut>(SfpField field)
        {
            var address = field.GetAddress();
            var parser = field.CreateParser<TOut>();
            var raw = _pages[address.Page].Skip(address.Offset).Take(address.Length).ToArray();
            if(raw.Any(b => !b.HasValue))
            {
                throw new InvalidOperationException($"Data for field {field} is not loaded");
            }

            var rawData = raw.Select(b => b.Value).ToArray();
            return parser.Parse(rawData);
        }
    }
}
