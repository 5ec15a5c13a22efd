/*
 * Holds the eight-byte header in front of each A-PHY config file: target type, new I2C address,
 * register address size, a flags byte and a 4-byte CRC of the payload. Serialize writes the fields
 * in that order, and Deserialize reads them back the same way without validation. Family maps
 * target types to chip families. IsDllFlag and Endianness are views onto single bits of Reserved,
 * so setting either one rewrites that byte.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Privito.Abstractions;
using Privito.Common;
using Privito.Common.Bytes;

namespace Privito.Images
{
    public class APhyConfigFileHeader
    {
        public const uint HeaderLength = 8;

        public APhyConfigTargetType TargetType { get; set; }
        public byte TargetNewI2cAddress { get; set; }
        public APhyConfigTargetRegAddressSize TargetRegAddressSize { get; set; } = APhyConfigTargetRegAddressSize.FourBytes;

        public byte Reserved { get; set; }

        /// <summary>
        /// Payload here means all remaining bytes after CRC field.
        /// </summary>
        public uint PayloadCrc { get; set; }

        public ChipFamily Family
        {
            get
            {
                // Any target type other than the two named ones, including unknown values, reads
                // as ChipFamily.Sensor.
                switch (TargetType)
                {
                    case APhyConfigTargetType.VA7044: return ChipFamily.VA7044;
                    case APhyConfigTargetType.VA7031: return ChipFamily.VA7031;
                    default: return ChipFamily.Sensor;
                }
            }
            set
            {
                // Families outside these three throw, so getter and setter round-trip only for
                // Sensor, VA7031 and VA7044.
                switch (value)
                {
                    case ChipFamily.Sensor:
                        TargetType = APhyConfigTargetType.Sensor;
                        break;
                    case ChipFamily.VA7031:
                        TargetType = APhyConfigTargetType.VA7031;
                        break;
                    case ChipFamily.VA7044:
                        TargetType = APhyConfigTargetType.VA7044;
                        break;
                    default: throw new Exception($"Unexpected family: {value}.");
                }
            }
        }

        public bool IsDllFlag
        {
            get => (Reserved & 0b00000001) == 0b00000001;
            // Clears bit 0 and ORs in the flag, leaving the other bits intact; e.g. Reserved 0b10
            // set to true becomes 0b11.
            set => Reserved = (byte)((Reserved & 0b11111110) | Convert.ToByte(value));
        }

        public APhyConfigEndianness Endianness
        {
            // Bit 1 of Reserved; 0b10 reads as endianness value 1.
            get => (APhyConfigEndianness)((Reserved & 0b00000010) >> 1);
            set => Reserved = (byte)((Reserved & 0b11111101) | (Convert.ToByte(value) << 1));
        }

        public byte[] Serialize()
        {
            var bytes = new List<byte>()
            {
                (byte) TargetType,
                TargetNewI2cAddress,
                (byte) TargetRegAddressSize,
                Reserved,
            };
            bytes.AddRange(ByteConverter.GetBytes(PayloadCrc));
            return bytes.ToArray();
        }

        public void Deserialize(byte[] data)
        {
            var reader = new ByteReader(data);
            TargetType = (APhyConfigTargetType)reader.ReadByte();
            TargetNewI2cAddress = reader.ReadByte();
            TargetRegAddressSize = (APhyConfigTargetRegAddressSize)reader.ReadByte();
            Reserved = reader.ReadByte();
            PayloadCrc = reader.ReadUInt32();
        }

        public void CalculateCrc(byte[] payload)
        {
            // Has to run after the payload changes, since Serialize writes whatever CRC is stored.
            PayloadCrc = Crc32.Calculate(payload);
        }

        public static APhyConfigFileHeader Create(ChipFamily family)
        {
            var headerFile = new APhyConfigFileHeader();
            // Only ChipFamily.VA7031 sets fields; other families keep the defaults, including the
            // FourBytes register address size.
            if (family == ChipFamily.VA7031)
            {
                headerFile.TargetType = APhyConfigTargetType.VA7031;
                headerFile.TargetNewI2cAddress = 40;
            }
            return headerFile;
        }
    }
}
