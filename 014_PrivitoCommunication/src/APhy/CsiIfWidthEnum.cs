/*
 * Byte codes for interface width; CSI_IF_WIDTH_MAX is 2, the count.
 */
namespace Privito.Communication.APhy;

public enum CsiIfWidthEnum : byte
{
    CSI_IF_WIDTH_8BITS = 0,
    CSI_IF_WIDTH_16BITS,
    CSI_IF_WIDTH_MAX
}
