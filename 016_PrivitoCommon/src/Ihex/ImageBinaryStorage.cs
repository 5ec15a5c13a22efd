/*
 * Wraps a raw byte array as an image that starts at address 0. It reports the array as a single
 * block in direct byte order and rejects SetData. Load and Save both record the file's folder and
 * name, which FilePath then combines.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Privito.Common.Ihex;

namespace Privito.Common.Ihex
{
    public class ImageBinaryStorage : ImageStorage
    {
        /// <summary>
        /// Image storedData
        /// </summary>
        readonly byte[] _data;

        /// <summary>
        /// Folder where firmware file was loaded or where firmware was just generated
        /// </summary>
        public string DirectoryPath { get; private set; }

        /// <summary>
        /// DirectoryPath is null until SetPath runs, and Path.Combine throws ArgumentNullException
        /// on null. FilePath therefore needs Load, Save or SetPath first.
        /// </summary>
        public override string FilePath => Path.Combine(DirectoryPath, FileName);

        /// <summary>
        /// Firmware name
        /// </summary>
        public string FileName { get; private set; } = "BinaryImage.bin";

        public ImageBinaryStorage(byte[] bytes)
        {
            _data = bytes;
        }

        public override ImageStorageByteOrder ByteOrder =>
            ImageStorageByteOrder.Direct;

        public override IEnumerable<DataBlock> GetBlocks()
        {
            // The block holds the stored array itself rather than a copy.
            return new[] { new DataBlock(0, _data) };
        }

        public override void SetData(uint address, byte[] data)
        {
            throw new NotSupportedException();
        }

        public static ImageBinaryStorage Load(string path)
        {
            var result = new ImageBinaryStorage(File.ReadAllBytes(path));
            result.SetPath(path);
            return result;
        }

        public override void SetPath(string path)
        {
            DirectoryPath = Path.GetDirectoryName(path);
            FileName = Path.GetFileName(path);
        }

        public override void Save(string path)
        {
            // FileMode.Create truncates an existing file. The block bytes are written raw, so the
            // ASCII encoding does not touch them.
            var binaryWriter = new BinaryWriter(File.Open(path, FileMode.Create), Encoding.ASCII);
            foreach (var block in GetBlocks())
            {
                binaryWriter.Write(block.Data);
            }
            binaryWriter.Close();
            // The path is recorded only after the write has finished.
            SetPath(path);
        }
    }
}
