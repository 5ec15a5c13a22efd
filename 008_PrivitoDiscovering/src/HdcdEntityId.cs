/*
 * Maps HDCD entity names to 16-bit IDs. The trailing members are aliases with the same values, so
 * ToString on an aliased value may return either name.
 */
namespace Privito.Discovering;

public enum HdcdEntityId : ushort
{
    DeviceDescriptionString = 0x0003,
    ProductType = 0x000b,
    UserDeviceDescriptionString = 0x000c,
    VendorId = 0x000d,
    ProductTypeAyalon = 0x000e,
    ChipInterfaces = 0x040F,
    ChipType = 0xb200,
    FirmwareInfoExtended = 0xBE1F,
    ClearMaxError = 0xBE27,
    HdmiStatus = 0xBE28,

    // Other spellings used by the HDCD transactions.
    VENDOR_ID = VendorId,
    PRODUCT_TYPE = ProductType,
    DMXV_PRODUCT_TYPE = ProductTypeAyalon,
    ChipInterfacesBitmap = ChipInterfaces,
    EntityFwVersion = FirmwareInfoExtended,
}
