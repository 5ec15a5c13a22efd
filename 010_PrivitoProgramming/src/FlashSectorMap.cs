using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Privito.Common;
using Privito.Common.Ihex;

namespace Privito.Programming;

/// <summary>
/// Information about continues block of sectors
/// </summary>
public class SectorsBlockInfo
{
    /// <summary>
    /// Sector block starting address
    /// </summary>
    public uint StartAddress;
    /// <summary>
    /// Sectors block size (in sectors).
    /// </summary>
    public uint SectorsCount;

    /// <summary>
    /// Create instance of SectorsBlockInfo
    /// </summary>
    /// <param name="firstSectorStartAddress">
    /// Start address of the first sector of the block
    /// </param>
    /// <param name="lastSectorStartAddress">
    /// Start address of the last sector of the block
    /// </param>
    /// <param name="sectorSizeBytes">
    /// Sectors size in standart (non 4k mode - 64 kb for ex.)
    /// </param>
    /// <returns>
    /// Instance
    /// </returns>
    public static SectorsBlockInfo Create(uint firstSectorStartAddress, uint lastSectorStartAddress, uint sectorSizeBytes)
    {
        // Both addresses are sector starts, so the count is the gap in sectors plus one; 0 and
        // 0x20000 with 64 KB sectors give 3.
        uint sectorsCount = (((lastSectorStartAddress - firstSectorStartAddress) / sectorSizeBytes) + 1);

        return new SectorsBlockInfo
        {
            StartAddress = firstSectorStartAddress,
            SectorsCount = sectorsCount
        };
    }
}

/// <summary>
/// Base class for all types of sector maps.
/// </summary>
public class FlashSectorMap
{
    private ImageStorageAdapter _image { get; }
    private uint SectorSizeBytes { get; }
    private BitArray _map { get; }

    /// <summary>
    /// Sectors map start offset
    /// </summary>
    public uint StartAddress { get; }

    /// <summary>
    /// Indicates whether empty sectors are skipped.
    /// </summary>
    public bool SkipZeroSectors { get; }

    /// <summary>
    /// The number of sectors. Empty sectors excluded.
    /// </summary>
    public uint ResultSectors { get; }

    /// <summary>
    /// The total number of sectors. Empty sectors included
    /// </summary>
    public uint SectorsSpan { get; }

    /// <summary>
    /// Get list of the sectors blocks
    /// </summary>
    /// <returns>
    /// List of information about sectors blocks
    /// </returns>
    public IEnumerable<SectorsBlockInfo> GetBlocks()
    {
        return GetBlocks(_map, StartAddress, SectorSizeBytes);
    }

    /// <summary>
    /// Create sectors map using "as is" configuration.
    /// </summary>
    /// <param name="sectorsCount">
    /// Sector map size
    /// </param>
    /// <param name="sectorSizeBytes">
    /// Sector size in bytes
    /// </param>
    public FlashSectorMap(uint startAddress, uint sectorsCount, uint sectorSizeBytes)
    {
        _map = BuildMapSinglePiece(sectorsCount);
        StartAddress = startAddress;
        ResultSectors = sectorsCount;
        SectorsSpan = sectorsCount;
        SectorSizeBytes = sectorSizeBytes;
    }

    /// <summary>
    /// Create sectors map using "as is" configuration.
    /// </summary>
    /// <param name="image">
    /// Fw image
    /// </param>
    /// <param name="sectorSizeBytes">
    /// Sector size in bytes
    /// </param>
    public FlashSectorMap(ImageStorageAdapter image, uint sectorSizeBytes, bool skipZeroSectors = false)
    {
        _image = image;
        SectorSizeBytes = sectorSizeBytes;
        SkipZeroSectors = skipZeroSectors;

        _map = BuildMap(_image, SectorSizeBytes, SkipZeroSectors, out uint startAddress, out uint resultSectors, out uint sectorsSpan);

        StartAddress = startAddress;
        ResultSectors = resultSectors;
        SectorsSpan = sectorsSpan;
    }

    private static BitArray BuildMap(ImageStorageAdapter image, uint sectorSizeBytes, bool skipZeroSectors, out uint startAddress, out uint resultSectors, out uint sectorsSpan)
    {
        var sectors = image.GetBlocks((int)sectorSizeBytes, (int)sectorSizeBytes).ToList();

        // The sector list and ordering must be by address, since the first and last sectors fix
        // the map start and end.
        var nonEmptySectors = (skipZeroSectors
            ? sectors.Where((sector) => sector.Data.Any(b => b != 0))
            : image.GetBlocks((int)sectorSizeBytes, (int)sectorSizeBytes)).OrderBy((b) => b.Address).ToList();

        resultSectors = (uint)nonEmptySectors.Count();
        // An image with no sectors, or with only zero sectors when skipping, makes First throw.
        startAddress = nonEmptySectors.First().Address;
        uint endAddress = nonEmptySectors.Last().LastAddress + 1;

        uint mapLength = (endAddress - startAddress);
        // The span counts every sector between start and end, including skipped zero sectors that
        // leave gaps.
        sectorsSpan = (uint)Math.Ceiling((double)mapLength / sectorSizeBytes);
        BitArray resultMap = new BitArray((int)sectorsSpan);
        // The count is rebuilt while marking the map, so it equals the number of set bits.
        resultSectors = 0;

        foreach (var sector in nonEmptySectors)
        {
            int index = (int)((sector.Address - startAddress) / sectorSizeBytes);
            resultMap[index] = true;
            resultSectors++;
        }

        return resultMap;
    }

    /// <summary>
    /// Every sector is set, so the map forms one block.
    /// </summary>
    private static BitArray BuildMapSinglePiece(uint sectorsCount)
    {
        return new BitArray((int)sectorsCount, true);
    }

    private static IEnumerable<SectorsBlockInfo> GetBlocks(BitArray sectorsMap, uint startAddress, uint sectorSizeBytes)
    {
        var address = startAddress;

        uint blockStartAddress = 0;

        bool blockStarted = false;

        // A set bit opens a block and the first clear bit after it closes it, so each run of
        // sectors becomes one block.
        foreach (bool b in sectorsMap)
        {
            if (b && !blockStarted)
            {
                blockStarted = true;
                blockStartAddress = address;
            }

            if (!b && blockStarted)
            {
                blockStarted = false;
                // Address minus one lies in the previous sector, so Create counts up to and
                // including that sector.
                yield return SectorsBlockInfo.Create(blockStartAddress, address - 1, sectorSizeBytes);
            }

            address += sectorSizeBytes;
        }

        // if last sector is not empty
        if (blockStarted)
        {
            yield return SectorsBlockInfo.Create(blockStartAddress, address - 1, sectorSizeBytes);
        }
    }
}
