/*
 * Holds EDID data as four 128-byte blocks. It can tell whether every byte is zero and whether each
 * block's checksum holds, and it reads and writes the data as hex text or raw binary. The
 * constructors accept only four non-null blocks of exactly 128 bytes, and fill any block not given
 * with zeros. Load accepts one or two blocks from a .bin file or an uppercase hex .txt file, and
 * always leaves blocks 2 and 3 zero. Binary saving writes either all 512 bytes or only the first
 * 256, depending on the mode.
 */
using System;
using System.IO;
using System.Linq;
using System.Collections.Generic;
using System.Text;
using Privito.Common;

namespace Privito.Discovering
{
    public class Edid
    {
        /// <summary>
        /// Size of one block in bytes; the 256-byte constant below bounds the two-block binary
        /// forms that are saved and loaded.
        /// </summary>
        public const int BlockSize = 128;
        private const int BlockSize_X2 = 2 * BlockSize;

        /// <summary>
        /// Four zero blocks: IsEmpty is true, and since every sum is 0, IsChecksumValid is true as
        /// well.
        /// </summary>
        public Edid() : this(new byte[BlockSize], new byte[BlockSize], new byte[BlockSize], new byte[BlockSize])
        {
        }

        /// <summary>
        /// Blocks 2 and 3 are filled with zeros.
        /// </summary>
        public Edid(byte[] block0, byte[] block1) : this(block0, block1, new byte[BlockSize], new byte[BlockSize])
        {
        }
        /// <summary>
        /// The arrays are stored by reference, not copied, so later changes the caller makes to
        /// them show through this object.
        /// </summary>
        public Edid(byte[] block0, byte[] block1, byte[] block2, byte[] block3)
        {
            if (block0 == null)
                throw new ArgumentNullException("block0");
            if (block0.Length != BlockSize)
                throw new ArgumentOutOfRangeException("block0");
            if (block1 == null)
                throw new ArgumentNullException("block1");
            if (block1.Length != BlockSize)
                throw new ArgumentOutOfRangeException("block1");
            if (block2 == null)
                throw new ArgumentNullException("block2");
            if (block2.Length != BlockSize)
                throw new ArgumentOutOfRangeException("block2");
            if (block3 == null)
                throw new ArgumentNullException("block3");
            if (block3.Length != BlockSize)
                throw new ArgumentOutOfRangeException("block3");

            this.Block0 = block0;
            this.Block1 = block1;
            this.Block2 = block2;
            this.Block3 = block3;
        }

        public byte[] Block0 { get; private set; }
        public byte[] Block1 { get; private set; }
        public byte[] Block2 { get; private set; }
        public byte[] Block3 { get; private set; }

        public bool IsEmpty
        {
            get
            {
                return
                    this.Block0.All(x => x == 0) &&
                    this.Block1.All(x => x == 0) &&
                    this.Block2.All(x => x == 0) &&
                    this.Block3.All(x => x == 0);
            }
        }

        /// <summary>
        /// Example: a block whose bytes sum to 5120 (20 × 256) casts to byte 0 and passes, while a
        /// sum of 5121 casts to 1 and fails.
        /// </summary>
        public bool IsChecksumValid
        {
            get
            {
                //according to EDID 1.3, the sum of all bytes in each block should be modulo 256 == 0
                return unchecked((byte)this.Block0.Sum(x => (int)x)) == 0 &&
                       unchecked((byte)this.Block1.Sum(x => (int)x)) == 0 &&
                       unchecked((byte)this.Block2.Sum(x => (int)x)) == 0 &&
                       unchecked((byte)this.Block3.Sum(x => (int)x)) == 0;
            }

        }

        /// <summary>
        /// Builds a new 512-byte array on every read: block 0 first, then blocks 1, 2 and 3.
        /// </summary>
        public byte[] Data
        {
            get
            {
                return new[]
                       {
                           this.Block0, 
                           this.Block1, 
                           this.Block2, 
                           this.Block3
                       }
                      .SelectMany(x => x)
                      .ToArray();
            }
        }

        /// <summary>
        /// Block 0 is always written. Blocks 1–3 are written only when not all zero, each after a
        /// blank line. The two line breaks after block 0 are written even when block 1 is left out.
        /// </summary>
        public void SaveAsText(string path)
        {
            var b0 = FormatBlock(this.Block0);
            var b1 = this.Block1.All(x => x == 0) ? string.Empty : FormatBlock(this.Block1);
            var b2 = this.Block2.All(x => x == 0) ? string.Empty : FormatBlock(this.Block2);
            var b3 = this.Block3.All(x => x == 0) ? string.Empty : FormatBlock(this.Block3);

            var sb = new StringBuilder();
            sb.Append(b0).Append(Environment.NewLine).Append(Environment.NewLine).Append(b1);

            if (!string.IsNullOrWhiteSpace(b2))
                sb.Append(Environment.NewLine).Append(Environment.NewLine).Append(b2);

            if (!string.IsNullOrWhiteSpace(b3))
                sb.Append(Environment.NewLine).Append(Environment.NewLine).Append(b3);

            System.IO.File.WriteAllText(path, sb.ToString());
        }

        /// <summary>
        /// Yields the hex of bytes rowSize × rowIdx up to rowSize × rowIdx + rowSize − 1, or fewer
        /// where the block ends.
        /// </summary>
        private IEnumerable<string> renderRow(byte[] inBlock, int rowSize, int rowIdx)
        {
            return inBlock.Skip(rowSize * rowIdx).Take(rowSize).Select(x => x.ToString("X2"));
        }

        /// <summary>
        /// 13 rows of 10 cover 130 positions, so the last row holds only the 8 bytes from 120 to
        /// 127. Each byte is two uppercase hex digits, joined by single spaces.
        /// </summary>
        private string FormatBlock(byte[] block)
        {
            return string.Join(Environment.NewLine,
                    Enumerable.Range(0, 13)
                              .Select(i => string.Join(" ", renderRow(block, 10, i))));
        }

        /// <summary>
        /// Vs3kExtended writes all four blocks, 512 bytes; any other mode writes only blocks 0 and
        /// 1, 256 bytes.
        /// </summary>
        public void SaveAsBinary(string path, BinaryEdidSaveMode mode)
        {
            switch (mode)
            {
                case BinaryEdidSaveMode.Vs3kExtended:
                    File.WriteAllBytes(path, Data);
                    break;
                default:
                    File.WriteAllBytes(path, Data.Take(BlockSize_X2).ToArray());
                    break;
            }
        }

        /// <summary>
        /// Checks run in order: existence, then extension, then size. Each failure throws a plain
        /// Exception with its own message.
        /// </summary>
        public static Edid Load(string path)
        {
            var fi = new FileInfo(path);

            if (!fi.Exists)
                throw new Exception("Error loading EDID. File does not exist.");

            // The extension is compared in lower case, so ".BIN" and ".Txt" are accepted.
            if (fi.Extension.ToLower() != ".bin" && fi.Extension.ToLower() != ".txt")
                throw new Exception(string.Format("Error loading EDID. File with extension \".bin\" or \".txt\" expected."));

            // Rejects files over 1024 bytes. This bounds hex text as well as binary files, whose
            // exact sizes are checked below.
            if (fi.Length > BlockSize_X2 * 4)
                throw new Exception("Error loading EDID. Unexpected file size.");


            var block0 = new byte[BlockSize];
            var block1 = new byte[BlockSize];


            if (fi.Extension.ToLower() == ".bin")
            {
                var data = File.ReadAllBytes(path);

                // A 128-byte file fills block 0 and leaves block 1 zero; a 256-byte file fills
                // both.
                if (data.Length == BlockSize)
                {
                    Array.Copy(data, block0, block0.Length);
                }
                else if (data.Length == BlockSize_X2)
                {
                    Array.Copy(data, block0, BlockSize);
                    Array.Copy(data.Skip(BlockSize).ToArray(), block1, BlockSize);
                }
                else
                {
                    throw new Exception("Error loading EDID. Binary file of size 128 or 256 expected.");
                }

            }
            else  if (fi.Extension.ToLower() == ".txt")
            {
                // Formatting 0–15 with "X1" gives '0'–'9' and 'A'–'F'. Lowercase digits, spaces
                // and line breaks inside the text therefore fail the check below; Trim removes
                // them only at the ends.
                var allowed = new HashSet<char>(Enumerable.Range(0, 16).Select(x => x.ToString("X1").First()));

                var content = File.ReadAllText(path).Trim();

                    if (content.All(x => allowed.Contains(x)))
                    {
                        // The decoded length must again be 128 or 256 bytes, and it splits across
                        // blocks the same way as the binary file.
                        var data = content.HexToBytes();
                        if (data.Length == BlockSize)
                        {
                            Array.Copy(data, block0, block0.Length);
                        }
                        else if (data.Length == BlockSize_X2)
                        {
                            Array.Copy(data, block0, BlockSize);
                            Array.Copy(data.Skip(BlockSize).ToArray(), block1, BlockSize);
                        }
                        else
                        {
                            throw new Exception("Error loading EDID. Text file in HEX format of size 128 or 256 bytes expected.");
                        }
                    }
                    else
                    {
                        throw new Exception("Error loading EDID. Text file is not in HEX format.");
                    }
            }

            // Blocks 2 and 3 are always zero after loading.
            return new Edid(block0, block1, new byte[BlockSize], new byte[BlockSize]);
        }
    }
}
