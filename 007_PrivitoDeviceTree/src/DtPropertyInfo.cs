using System;
using System.Text;
using Privito.DeviceTree;
using Privito.Common.Bytes;

namespace Privito.DeviceTree
{
    /// <summary>
    /// Provides a class by which parts of the device tree can be initialized and properties of the device tree can be accessed externally
    /// </summary>
    public class DtPropertyInfo : IDtProperty
    {
        /// <summary>
        ///  Initializes a new instance of the <see cref="DtPropertyInfo"/> class
        /// </summary>
        /// <param name="name">The name of the node</param>
        /// <param name="value">The value of the property</param>
        /// <param name="rawString">The string representation of the property value</param>
        public DtPropertyInfo(string name, byte[] value, string rawString)
        {
            // The value array is kept by reference; the converters below read it on every access.
            Name = name;
            ValueAsBytes = value;
            ValueRawString = rawString;
        }

        /// <summary>
        /// Gets the name of the property.
        /// </summary>
        public string Name { get; }
        /// <summary>
        /// Gets the raw string of the property value.
        /// </summary>
        public string ValueRawString { get; }
        /// <summary>
        /// Gets the bytes of the property value.
        /// </summary>
        public byte[] ValueAsBytes { get; }
        /// <summary>
        /// Gets the uint value of the property.
        /// </summary>
        public uint ValueAsUint => ByteConverter.ToUInt32(ValueAsBytes);

        /// <summary>
        /// Gets the ushort value of the property.
        /// </summary>
        public ushort ValueAsUShort => Convert.ToUInt16(ValueAsUint);

        /// <summary>
        /// Gets the string value of the property.
        /// </summary>
        public string ValueAsString => Encoding.Default.GetString(ValueAsBytes).Replace("\0", string.Empty);

        /// <summary>
        /// Gets the byte value of the property.
        /// </summary>
        public byte ValueAsByte => Convert.ToByte(ValueAsUint);
    }
}
