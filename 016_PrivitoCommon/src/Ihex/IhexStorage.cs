/*
 * Models address ranges of image bytes. DataBlock is a start address with a byte array; it offers
 * range checks and copies out a slice. IhexPage keeps the blocks of one 64 KB page, each addressed
 * by its 16-bit offset within the page. Its SetData merges the new block with the existing blocks
 * it overlaps or touches as it meets them, with the new bytes winning, and then re-sorts the list
 * by address.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Privito.Common.Ihex
{
    public class DataBlock
    {
        public uint Address { get; private set; }
        public byte[] Data { get; private set; }

        public DataBlock(uint address, byte[] data)
        {
            Address = address;
            Data = data;
        }

        /// <summary>
        /// Number of bytes
        /// </summary>
        public uint Length => (uint)Data.Length;

        /// <summary>
        /// The end is inclusive: a 16-byte block at 0x100 ends at 0x10F.
        /// </summary>
        public uint LastAddress => Address + Length - 1;  

        public bool ContainsAddress(uint address) => Address <= address && address <= LastAddress;

        /// <summary>
        /// The offset is relative to the block start, not an absolute address. Offset 4 with size
        /// 12 fits a 16-byte block because 4 + 12 &lt;= 16.
        /// </summary>
        public bool CanGetData(uint offset, uint size)
        {
            return offset + size <= Length;
        }

        public byte[] GetData(uint offset, uint size)
        {
            if (!CanGetData(offset, size))
                throw new ArgumentOutOfRangeException("Wrong size");

            var result = new byte[size];
            Array.Copy(Data, offset, result, 0, size);
            return result;
        }
    }

    public class IhexPage
    {
        public ushort Address { get; private set; }
        public List<DataBlock> Blocks { get; private set; }
        /// <summary>
        /// A null block list is replaced by an empty one, so SetData can always iterate.
        /// </summary>
        public IhexPage(ushort adress, List<DataBlock> blocks)
        {
            Address = adress;
            Blocks = blocks ?? new List<DataBlock>();
        }

        public void SetData(ushort address, byte[] data)
        {
            var pageAddress = address;
            // Room from the address to the end of the 16-bit page: address 0xFFF0 gives 0xFFFF -
            // 0xFFF0 + 1 = 16 bytes.
            var pageCapacity = (pageAddress | 0xFFFF) - pageAddress + 1;
            if (data.Length > pageCapacity)
                throw new ArgumentOutOfRangeException("Isn't enough space");
            var newBlock = new DataBlock(address, data);
            var newBlocks = new List<DataBlock>();
            // Each existing block is compared with the current new block, which grows as it
            // absorbs overlapping or adjacent blocks. Blocks it does not touch are kept unchanged.
            foreach (var block in Blocks)
            {
                if (BlocksIntersects(newBlock, block))
                    newBlock = PatchBlock(block, newBlock);
                else if (BlocksConnected(newBlock, block))
                    newBlock = ConnectBlocks(newBlock, block);
                else
                    newBlocks.Add(block);
            }
            newBlocks.Add(newBlock);
            Blocks = newBlocks.OrderBy(x => x.Address).ToList();
        }

        /// <summary>
        /// True when the ranges share at least one address; 0x00-0x0F and 0x0F-0x1F meet at 0x0F.
        /// </summary>
        private bool BlocksIntersects(DataBlock first, DataBlock second)
        {
            var lowerBorder = Math.Max(first.Address, second.Address);
            var upperBorder = Math.Min(first.LastAddress, second.LastAddress);
            return upperBorder >= lowerBorder;
        }

        private DataBlock PatchBlock(DataBlock existingBlock, DataBlock patchBlock)
        {
            var existingBlockAddress = existingBlock.Address;
            var existingBlockLastAddress = existingBlock.LastAddress;
            var patchBlockAddress = patchBlock.Address;
            var patchBlockLastAddress = patchBlock.LastAddress;
            DataBlock result = null;
            // With the same range, the new bytes replace the old block outright.
            if (existingBlockAddress == patchBlockAddress && existingBlockLastAddress == patchBlockLastAddress)
            {
                //PATCH
                result = patchBlock;
            }
            else
            {
                // Otherwise a buffer spans both ranges; the existing bytes are copied in first and
                // the patch bytes over them. Existing 0x00-0x0F and patch 0x08-0x17 give a 24-byte
                // block at 0x00 with the patch at offset 8.
                var lowerBound = Math.Min(existingBlockAddress, patchBlockAddress);
                var upperBound = Math.Max(existingBlockLastAddress, patchBlockLastAddress);
                var data = new byte[upperBound - lowerBound + 1];
                var existingDataOffset = existingBlockAddress - lowerBound;
                var patchDataOffset = patchBlockAddress - lowerBound;                
                Array.Copy(existingBlock.Data, 0, data, existingDataOffset, existingBlock.Data.Length);
                Array.Copy(patchBlock.Data, 0, data, patchDataOffset, patchBlock.Data.Length);
                result = new DataBlock(lowerBound, data);
            }            
            return result;
        }

        private bool BlocksConnected(DataBlock first, DataBlock second)
        {
            var lowerBorder = Math.Max(first.Address, second.Address);
            var upperBorder = Math.Min(first.LastAddress, second.LastAddress);
            // This is only reached after the intersection test failed, so the later start minus
            // the earlier end is at least 1. It is exactly 1 when one block ends right before the
            // other begins, as with 0x00-0x0F and 0x10-0x1F.
            return lowerBorder - upperBorder == 1;
        }

        private DataBlock ConnectBlocks(DataBlock first, DataBlock second)
        {
            var lower = Math.Max(first.Address, second.Address);
            var data = new byte[first.Data.Length + second.Data.Length];
            // Here lower holds the later of the two starts. That block is placed after the other's
            // bytes, and the result starts at the earlier address.
            var firstOffset = first.Address == lower ? second.Data.Length : 0;
            var secondOffset = second.Address == lower ? first.Data.Length : 0;
            Array.Copy(first.Data, 0, data, firstOffset, first.Data.Length);
            Array.Copy(second.Data, 0, data, secondOffset, second.Data.Length);
            return new DataBlock(Math.Min(first.Address, second.Address), data);
        }
    }
}
