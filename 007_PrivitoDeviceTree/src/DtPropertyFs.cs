using System;
using System.Text;
using Privito.DeviceTree;
using Privito.Common.Bytes;

namespace Privito.DeviceTree
{
    /// <summary>
    /// Provides a class by which parts of the device tree can be initialized and properties of the device tree can be accessed externally
    /// </summary>
    public class DtPropertyFs : IDtProperty
    {
        /// <summary>
        ///  Initializes a new instance of the <see cref="DtPropertyFs"/> class
        /// </summary>
        /// <param name="name">The name of the node</param>
        /// <param name="bytes">The raw bytes of the property</param>
        public DtPropertyFs(string name, byte[] bytes)
        {
            Name = name;
            ValueAsBytes = bytes;
            // The file system holds only raw bytes, so there is no source text to keep here.
            ValueRawString = "";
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
        /// Gets the byte value of the property.
        /// </summary>
        public byte ValueAsByte => Convert.ToByte(ValueAsUint);

        /// <summary>
        /// Gets the string value of the property.
        /// </summary>
        public string ValueAsString => Encoding.Default.GetString(ValueAsBytes).Replace("\0", string.Empty);
    }
}
