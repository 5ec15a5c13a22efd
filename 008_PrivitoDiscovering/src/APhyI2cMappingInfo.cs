/*
 * Models one I2C address mapping, made of a logical address, a physical address and a filter flag,
 * and packs it into a single register word with two parity bits. The parities are either computed
 * from the addresses when the object is built or taken as read back from the chip.
 * PhysicalAddressWithFilterAndParities then places the physical address, the filter and both
 * parities into one value.
 */
namespace Privito.Discovering;

using System;
using System.Collections;

public class APhyI2cMappingInfo {

  public byte LogicalAddress { get; }
  public byte PhysicalAddress { get; }
  public bool Filter { get; }

  /// <summary>
  /// The filter defaults to true, so the computed physical parity counts one extra set bit.
  /// </summary>
  public APhyI2cMappingInfo(byte logicalAddress, byte physicalAddress)
    : this(logicalAddress, physicalAddress, true) {
  }

  public APhyI2cMappingInfo(byte logicalAddress, byte physicalAddress, bool filter) {
    LogicalAddress = logicalAddress;
    PhysicalAddress = physicalAddress;
    Filter = filter;

    // Both parities are computed once here, because the addresses and filter cannot change
    // afterwards; a mapping read back from the chip keeps the chip's parities instead.
    LogicalAddressParity = CalculateLogicalAddressParity();
    PhysicalAddressAndFilterParity = CalculatePhysicalAddressAndFilterParity();
  }

  /// <summary>
  /// A mapping as read back from the chip, parities included.
  /// </summary>
  public APhyI2cMappingInfo(byte logicalAddress, byte physicalAddress, bool filter, bool physicalAddressAndFilterParity, bool logicalAddressParity)
    : this(logicalAddress, physicalAddress, filter) {
    // These assignments run after the chained constructor's body, so they replace the parities it
    // computed.
    PhysicalAddressAndFilterParity = physicalAddressAndFilterParity;
    LogicalAddressParity = logicalAddressParity;
  }

  public bool LogicalAddressParity { get; }

  public bool PhysicalAddressAndFilterParity { get; }

  /// <summary>
  /// Bit layout: bits 0-6 hold the physical address, bit 7 the filter, bit 8 the physical/filter
  /// parity and bit 9 the logical parity. Setting bit 7 overwrites that bit of the address.
  /// Example: physical 0x50 with filter and both parities true gives 0x50 | 0x80 | 0x100 | 0x200 =
  /// 0x3D0.
  /// </summary>
  public uint PhysicalAddressWithFilterAndParities {
    get {
      var bits = new BitArray(new[] { (int)PhysicalAddress });
      bits.Set(7, Filter);
      bits.Set(8, PhysicalAddressAndFilterParity);
      bits.Set(9, LogicalAddressParity);

      var values = new int[1];
      bits.CopyTo(values, 0);
      return (uint)values[0];
    }
  }

  /// <summary>
  /// The BitArray built from one int has 32 bits, and all of them are scanned.
  /// </summary>
  private static int GetNonZeroBitsCount(BitArray bits) {
    var count = 0;
    for (var i = 0; i < bits.Count; i++) {
      if (bits[i]) {
        count++;
      }
    }
    return count;
  }

  /// <summary>
  /// Returns true when the logical address has an odd number of set bits. For example, 0x10 has one
  /// set bit, so the result is true, while 0x21 has two, so the result is false.
  /// </summary>
  private bool CalculateLogicalAddressParity() {
    var count = GetNonZeroBitsCount(new BitArray(new[] { (int)LogicalAddress }));
    return Convert.ToBoolean(count % 2);
  }

  /// <summary>
  /// The filter adds one to the count when set. Example: physical 0x50 has two set bits, plus a set
  /// filter makes 3, which is odd, so the result is true.
  /// </summary>
  private bool CalculatePhysicalAddressAndFilterParity() {
    var count = GetNonZeroBitsCount(new BitArray(new[] { (int)PhysicalAddress })) + Convert.ToInt32(Filter);
    return Convert.ToBoolean(count % 2);
  }

}
