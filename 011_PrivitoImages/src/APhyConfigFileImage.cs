using Privito.Abstractions;
using Privito.Common.Bytes;
using Privito.Common.Ihex;
using System.Linq;

namespace Privito.Images
{
    public class APhyConfigFileImage
    {
        public ImageStorage Storage { get; }
        public APhyConfigFileHeader FileHeader { get; private set; }
        public byte TargetOldI2cAddress { get; set; }

        public byte TargetNewI2cAddress { get; set; }

        public APhyConfigTargetId TargetId { get; set; }

        /// <summary>
        /// Raw payload of a file (without header).
        /// </summary>
        public byte[] Payload { get; set; }

        public ChipFamily Family => FileHeader.Family;

        public APhyConfigFileImage(ImageStorage storage, uint payloadSize, ChipFamily family)
        {
            Storage = storage;
            FileHeader = new APhyConfigFileHeader();

            if (Storage == null)
            {
                Payload = new byte[] {};
                FileHeader.Family = family;
            }
            else
            {
                var fileHeaderData = storage.GetData(0, APhyConfigFileHeader.HeaderLength);
                FileHeader.Deserialize(fileHeaderData);

                // For the .bin file we cannot access proper size from CommonInfo, so in this case we use length of all the available file.
                Payload = payloadSize > 0 ? storage.GetData(APhyConfigFileHeader.HeaderLength, payloadSize) : System.Array.Empty<byte>();
            }
        }

        public void Save(ImageStorage storage)
        {
            var total = FileHeader.Serialize().Concat(Payload).ToArray();
            // Pads header plus payload to a 4-byte boundary, matching SizeAligned used for
            // offsets.
            var aligned = ByteConverter.Align32(total, false);
            storage.SetData(0, aligned);
        }
    }
}
