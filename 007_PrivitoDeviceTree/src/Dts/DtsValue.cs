using System;

namespace Privito.DeviceTree.Dts
{
    public class DtsValue
    {
        private DtsValue(DtsPropertyKind kind, object value, byte[] rawValue)
        {
            Value = value;
            Kind = kind;
            RawValue = rawValue;
        }

        /// <summary>
        /// The value object of the dts property
        /// </summary>
        public object Value { get; }

        /// <summary>
        /// the kind of property
        /// </summary>
        public DtsPropertyKind Kind { get; }

        /// <summary>
        /// The raw dts values converted to bytes
        /// </summary>
        public byte[] RawValue { get; }

        /// <summary>
        /// Creates a DTS boolean value
        /// </summary>
        /// <returns>A DTS boolean value</returns>
        public static DtsValue CreateBoolean() => new DtsValue(DtsPropertyKind.Boolean, null, new byte[0]);

        /// <summary>
        /// Creates a DTS string value
        /// </summary>
        /// <param name="content">String content</param>
        /// <returns>A DTS string value</returns>
        public static DtsValue CreateString(string content) => new DtsValue(DtsPropertyKind.String, content, new byte[0]);

        /// <summary>
        /// Creates a DTS array of strings
        /// </summary>
        /// <param name="content">String array content</param>
        /// <returns>A DTS array of strings</returns>
        public static DtsValue CreateStringArray(object content) => new DtsValue(DtsPropertyKind.StringArray, content, new byte[0]);

        /// <summary>
        /// Create a DTS array of byte data
        /// </summary>
        /// <param name="content">Content of the bytes</param>
        /// <returns>A DTS array of bytes</returns>
        public static DtsValue CreateByteDataArray(object content) => new DtsValue(DtsPropertyKind.ByteData, content, new byte[0]);

        /// <summary>
        /// Create a DTS array for cell data
        /// </summary>
        /// <param name="content">Content of the cells</param>
        /// <returns>A DTS cell data array</returns>
        public static DtsValue CreateCellDataArray(object content) => new DtsValue(DtsPropertyKind.CellData, content, new byte[0]);

        /// <summary>
        /// Creates a DTS string value
        /// </summary>
        /// <param name="content">String content</param>
        /// <param name="rawBytes">The raw DTS value as bytes</param>
        /// <returns>A DTS string value</returns>
        public static DtsValue CreateString(string content, byte[] rawBytes) => new DtsValue(DtsPropertyKind.String, content, rawBytes);

        /// <summary>
        /// Creates a DTS array of strings
        /// </summary>
        /// <param name="content">String array content</param>
        /// <param name="rawBytes">The raw DTS value as bytes</param>
        /// <returns>as DTS array of strings</returns>
        public static DtsValue CreateStringArray(object content, byte[] rawBytes) => new DtsValue(DtsPropertyKind.StringArray, content, rawBytes);

        /// <summary>
        /// Create a DTS array of byte data
        /// </summary>
        /// <param name="content">Content of the bytes</param>
        /// <param name="rawBytes">The raw DTS value as bytes</param>
        /// <returns>A DTS array of bytes</returns>
        public static DtsValue CreateByteDataArray(object content, byte[] rawBytes) => new DtsValue(DtsPropertyKind.ByteData, content, rawBytes);

        /// <summary>
        /// Create a DTS array for cell data
        /// </summary>
        /// <param name="content">Content of the cells</param>
        /// <param name="rawBytes">The raw DTS value as bytes</param>
        /// <returns>A DTS cell data array</returns>
        public static DtsValue CreateCellDataArray(object content, byte[] rawBytes) => new DtsValue(DtsPropertyKind.CellData, content, rawBytes);
    }
}
