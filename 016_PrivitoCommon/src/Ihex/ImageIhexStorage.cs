/*
 * Keeps an Intel HEX image as 64 KB pages, each an IhexPage keyed by the upper 16 bits of the
 * address. Incoming blocks, whether from the reader or from SetData, are first split on page
 * boundaries by PaginateData and then written into their page, where overlapping or adjacent
 * pieces merge. GetBlocks rebuilds absolute blocks from the pages, masks each page number with the
 * base class's PageMask and joins neighbours. It caches the result until SetData or a page mask
 * change clears it. The file name's extension decides the reported byte order, and Load, Parse and
 * Save go through IhexReader and IhexWriter.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace Privito.Common.Ihex
{
    /// <summary>Storage for ihex image.</summary>
    public class ImageIhexStorage : ImageStorage
    {
        public ImageIhexStorage() : this(new List<DataBlock>())
        {
        }

        public ImageIhexStorage(IEnumerable<DataBlock> blocks) : this(null, blocks)
        {
        }

        /// <summary>
        /// A null path leaves FileName null, which makes FilePath null and ByteOrder Direct.
        /// </summary>
        public ImageIhexStorage(string filePath, IEnumerable<DataBlock> blocks)
        {
            if (filePath != null)
            {
                SetPath(filePath);
            }
            _pages = CreateIhexDataPages(blocks).ToList();
        }

        /// <summary>
        /// Null means GetBlocks must rebuild from _pages. Every change to the pages or the mask has
        /// to reset it through InvalidateCache.
        /// </summary>
        private IEnumerable<DataBlock> _cachedBlocks;

        private List<IhexPage> _pages = new List<IhexPage>();

        public uint? StartLinearAddress { get; set; }

        /// <summary>
        /// Folder where ihex file was loaded or where it was just generated
        /// </summary>
        public string DirectoryPath { get; private set; }

        /// <summary>
        /// Ihex file name
        /// </summary>
        public string FileName { get; private set; }

        public override string FilePath {
            get { return FileName == null ? null : Path.Combine(DirectoryPath, FileName); }
        }

        public override ImageStorageByteOrder ByteOrder {
            get {
                if (FileName == null)
                    return ImageStorageByteOrder.Direct;

                // The extension is compared in lower case, so .HEX counts as .hex. Any other
                // extension, or none, throws InvalidOperationException.
                string extenstion = Path.GetExtension(FileName).ToLower();
                switch (extenstion)
                {
                    case ".hex":
                        return ImageStorageByteOrder.Direct;

                    case ".upt":
                    case ".ihex":
                        return ImageStorageByteOrder.Reversed;
                }
                throw new System.InvalidOperationException("Can'not recognize byte order by file extension: \"" + extenstion + "\".");
            }
        }

        public override IEnumerable<DataBlock> GetBlocks()
        {
            // The list is built once, and callers get the same instance until the cache is
            // invalidated.
            return _cachedBlocks ?? (_cachedBlocks = BuildBlocks());
        }

        private IEnumerable<DataBlock> BuildBlocks()
        {
            List<DataBlock> blocks = new List<DataBlock>();
            foreach (IhexPage page in _pages)
            {
                // Only the page number is masked before it moves back into bits 31-16. Page 0x0801
                // with mask 0x00FF becomes base 0x00010000.
                var pageAddress = (uint)((page.Address & PageMask) << 16);
                var pageBlocks = page.Blocks.Select(x => {
                    var newBlockAddress = pageAddress + x.Address;
                    return new DataBlock(newBlockAddress, x.Data);
                });
                blocks.AddRange(pageBlocks);
            }
            // CompactDataBlocks joins only neighbours in this sequence, so the pages' list order
            // matters. That order is the order in which the pages were created.
            return CompactDataBlocks(blocks);
        }

        ///<summary>
        /// Patch original ihex file by adding new data.
        /// The data is split along 16-bit page boundaries and each part
        /// is written into its page, creating the page if needed.
        ///</summary>
        public override void SetData(uint address, byte[] data)
        {
            // Splitting first makes each piece fit inside one page, since IhexPage.SetData rejects
            // data that runs past the page end.
            var paginatedData = PaginateData(address, data);
            foreach (var d in paginatedData)
            {
                // The page is found by the unmasked upper 16 bits, and a missing page is appended
                // to the end of the list.
                var pageAddress = (ushort)(d.Address >> 16);
                var page = _pages.FirstOrDefault(x => x.Address == pageAddress);
                if (page == null)
                {
                    page = new IhexPage(pageAddress, null);
                    _pages.Add(page);
                }
                var pageTailAddress = (ushort)(d.Address & 0xffff);
                page.SetData(pageTailAddress, d.Data);
            }

            // Drops the cached blocks so the next GetBlocks reflects this write.
            InvalidateCache();
        }

        public override void SetPath(string path)
        {
            DirectoryPath = Path.GetDirectoryName(path);
            FileName = Path.GetFileName(path);
        }

        public void Save()
        {
            Save(FilePath);
        }

        public static ImageIhexStorage Load(string path)
        {
            var reader = new IhexReader();
            var ihexFile = reader.ReadIhexFile(path);
            return ihexFile;
        }

        public static ImageIhexStorage Parse(string text)
        {
            // The text is encoded with Encoding.Default and read back through a StreamReader so
            // that the stream-based reader can parse it. The result has no path.
            using(var ms = new MemoryStream(Encoding.Default.GetBytes(text)))
            using(var reader = new StreamReader(ms))
            {
                var ihexReader = new IhexReader();
                var ihexFile = ihexReader.ReadIhexFile(reader);
                return ihexFile;
            }
        }

        protected override void OnPageMaskChanging(ushort value)
        {
            var initialPageCount = _pages.Count;
            // Rejects a mask under which two pages would collapse to the same number. Pages 0x0001
            // and 0x0101 with mask 0x00FF both become 0x0001, so their data would land in one
            // range.
            var compactedPageCount = _pages.Select(x => x.Address & value).Distinct().Count();
            if (initialPageCount != compactedPageCount)
                throw new System.Exception($"Wrong page address mask 0x{value:X4}. Image cannot fit into allowed address range: 0x00000000-0x{value:X4}FFFF");
        }

        protected override void OnPageMaskChanged()
        {
            InvalidateCache();
        }

        private void InvalidateCache()
        {
            _cachedBlocks = null;
        }

        private static IEnumerable<IhexPage> CreateIhexDataPages(IEnumerable<DataBlock> blocks)
        {
            //Data records is grouped to *Ihex pages*
            var pagedBlocks = RearangeDataBlocksToPageAlignment(blocks);
            // Grouping by the upper 16 bits gathers the pieces of each page. Every piece is then
            // written at its low 16 bits, so overlaps merge inside the page.
            var pages = pagedBlocks.GroupBy(x => (ushort)(x.Address >> 16));
            var result = new List<IhexPage>();
            foreach (var page in pages)
            {
                var pageBlocks = new IhexPage(page.Key, new List<DataBlock>());
                foreach (var block in page)
                {
                    pageBlocks.SetData((ushort)(block.Address & 0xFFFF), block.Data);
                }
                result.Add(pageBlocks);
            }
            return result;
        }


        private static IEnumerable<DataBlock> RearangeDataBlocksToPageAlignment(IEnumerable<DataBlock> blocks)
        {
            var paginatedDataBlocks = new List<DataBlock>();
            foreach (var b in blocks)
            {
                var paginatedData = PaginateData(b.Address, b.Data);
                foreach (var pd in paginatedData)
                {
                    paginatedDataBlocks.Add(pd);
                }
            }
            return paginatedDataBlocks;
        }

        private static readonly uint _pageTailAddressMask = 0xffff;

        /// <summary>
        /// Apportion given data into pages
        /// </summary>
        /// <param name="address">data start address</param>
        /// <param name="data">data to paginate</param>
        /// <returns>Data divided into blocks,
        ///          any of these blocks being contained by a page</returns>
        private static IEnumerable<DataBlock> PaginateData(uint address, byte[] data)
        {
            var currentAddress = address;
            // End of the page that holds the start address: 0x0001FFF0 | 0xFFFF = 0x0001FFFF.
            var blockTailAddress = currentAddress | _pageTailAddressMask;
            var freeSpaceInPage = blockTailAddress - currentAddress + 1;
            var leftoverDataLength = System.Convert.ToUInt32(data.Length);
            uint startOffset = 0;

            // For 32 bytes at 0x0001FFF0, the first pass has 16 bytes free and yields 16 bytes.
            // The next pass starts at 0x00020000 with 0x10000 free and yields the other 16. Empty
            // data yields no blocks.
            while (leftoverDataLength > 0)
            {
                var dataToWriteLength = leftoverDataLength > freeSpaceInPage
                    ? freeSpaceInPage
                    : leftoverDataLength;

                var paginatedData = new byte[dataToWriteLength];
                System.Array.Copy(data, startOffset, paginatedData, 0, dataToWriteLength);
                // This is a lazy iterator, so blocks are produced only as the caller enumerates.
                yield return new DataBlock(currentAddress, paginatedData);

                startOffset += dataToWriteLength;
                leftoverDataLength -= dataToWriteLength;

                currentAddress = blockTailAddress + 1;
                blockTailAddress = currentAddress | _pageTailAddressMask;
                freeSpaceInPage =  blockTailAddress - currentAddress + 1;
            }
        }

        /// <summary>
        /// Walks the blocks in the order given and joins each one into the running block when they
        /// touch. Otherwise the running block is emitted and the new one takes its place. Empty
        /// input gives an empty list.
        /// </summary>
        private static IEnumerable<DataBlock> CompactDataBlocks(IEnumerable<DataBlock> blocks)
        {
            var result = new List<DataBlock>();
            DataBlock lastBlock = null;
            foreach (var block in blocks)
            {
                if (lastBlock != null)
                {
                    if (BlocksConnected(lastBlock, block))
                        lastBlock = ConnectBlocks(lastBlock, block);
                    else
                    {
                        result.Add(lastBlock);
                        lastBlock = block;
                    }
                }
                else
                    lastBlock = block;
            }
            if (lastBlock != null)
                result.Add(lastBlock);
            return result;
        }

        private static bool BlocksConnected(DataBlock first, DataBlock second)
        {
            var lowerBorder = System.Math.Min(first.LastAddress, second.LastAddress);
            var upperBorder = System.Math.Max(first.Address, second.Address);
            // Touching means the later start is one past the earlier end, as with 0x10-0x1F after
            // 0x00-0x0F. For overlapping blocks the uint subtraction wraps to a large value, so
            // they never count as connected.
            return upperBorder - lowerBorder == 1;
        }

        private static DataBlock ConnectBlocks(DataBlock first, DataBlock second)
        {
            var upper = System.Math.Max(first.Address, second.Address);
            var data = new byte[first.Length + second.Length];
            // The block with the later start goes after the other's bytes, and the result starts
            // at the earlier address.
            var firstOffset = first.Address == upper ? second.Data.Length : 0;
            var secondOffset = second.Address == upper ? first.Data.Length : 0;
            System.Array.Copy(first.Data, 0, data, firstOffset, first.Length);
            System.Array.Copy(second.Data, 0, data, secondOffset, second.Length);
            return new DataBlock(System.Math.Min(first.Address, second.Address), data);
        }

        public override void Save(string path)
        {
            var writer = new IhexWriter();
            writer.WriteIhexFile(this, path);
            // The path is remembered after writing, so a later Save() and ByteOrder use the new
            // name.
            SetPath(path);
        }
    }
}
