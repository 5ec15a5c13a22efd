/*
 * Reports the byte order of an image from the extension of its file path. The path starts as the
 * storage's path and can be replaced afterwards with SetFilePath.
 */
namespace Privito.Common.Ihex
{
    using System;
    using System.IO;

    public class ImageByteOrderByPathAdapter : ImageStorageAdapter
    {
        private string _filePath;

        public ImageByteOrderByPathAdapter(
            ImageStorage storage,
            ushort pageMask = ushort.MaxValue
        )
            : base(storage, pageMask, ImageStorageByteOrder.Direct)
        {
            _filePath = storage.FilePath;
        }

        public override string FilePath => _filePath;

        /// <summary>
        /// Ignores the Direct order passed to the base and decides on each read.
        /// </summary>
        public override ImageStorageByteOrder ByteOrder
        {
            get
            {
                // Lower-cased, so ".HEX" matches the same way as ".hex".
                var extension = Path.GetExtension(FilePath).ToLower();

                if (extension == ".hex")
                {
                    return ImageStorageByteOrder.Direct;
                }

                if (extension == ".upt" || extension == ".ihex")
                {
                    return ImageStorageByteOrder.Reversed;
                }

                // Any other extension, including none, throws.
                throw new InvalidOperationException(
                    $"Can'not recognize byte order by file extension: {extension}"
                );
            }
        }

        public void SetFilePath(string path)
        {
            _filePath = path;
        }
    }
}
