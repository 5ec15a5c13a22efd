/*
 * Registers a flash init, a read start at offset 0 and a 128-byte read against the chip's spider
 * address, then decodes firmware and service fields from the bytes that read returned.
 */
using System.Linq;
using Privito.Abstractions;

namespace Privito.Discovering.Hif;

public class SpidermanFirmwareInfoTransaction : LeafTransaction
{
    IChip Parent { get; }

    public SpidermanFirmwareInfoTransaction(IChip parent)
    {
        Parent = parent;
        var address = Parent.GetSpiderAddress();
        byte flashBlockSize = 128;
        Set<DscControlLeaf>(x => x.FlashInit(address));
        Set<DscControlLeaf>(x => x.StartRead(address, 0));
        GetP<DscControlLeaf>(x => x.Read(address, flashBlockSize));
    }
    
    public SpidermanFirmwareInfo GetFwInfo()
    {
        // The read is the last leaf registered, so its Data holds the block; bytes 27 to 74 must
        // be present.
        var data = Leaves.Last().Data;
        return new SpidermanFirmwareInfo(data[29], data[28], data[27])
        {
            ServiceInfo = new SpidermanServiceInfo(data[30], data[31], data[53], data[74])
        };
    }
}
