/*
 * Builds a label for a product type that joins a readable name with the raw code. Each named
 * member maps to fixed text, and anything else is labelled "Reserved", so the method never throws.
 * The code is always appended in hex after the name, so two types that share the fallback text can
 * still be told apart.
 */
namespace Privito.Abstractions
{
    public static class ProductTypeExtension
    {
        public static string GetDisplayText(this ProductType type)
        {
            var name = "";

            switch (type)
            {
                case ProductType.Unknown:
                    name = "Unknown";
                    break;
                case ProductType.ProductIsHDBaseTOnly:
                    name = "Product is HDBaseT only";
                    break;
                case ProductType.TV:
                    name = "TV";
                    break;
                case ProductType.Projector:
                    name = "Projector";
                    break;
                case ProductType.AVR:
                    name = "AVR";
                    break;
                case ProductType.BDP:
                    name = "BDP";
                    break;
                case ProductType.GameConsole:
                    name = "Game console";
                    break;
                case ProductType.MultiUserGameConsole:
                    name = "Multi user game console";
                    break;
                case ProductType.STB:
                    name = "STB";
                    break;
                case ProductType.MultiUserSTB:
                    name = "Multi user STB";
                    break;
                case ProductType.DVR:
                    name = "DVR";
                    break;
                case ProductType.MultiUserDVR:
                    name = "Multi user DVR";
                    break;
                case ProductType.PC:
                    name = "PC";
                    break;
                case ProductType.MultiuserPC:
                    name = "Multi user PC";
                    break;
                case ProductType.Camera:
                    name = "Camera";
                    break;
                case ProductType.CCTVDVREncoder:
                    name = "CCTV DVR/Encoder";
                    break;
                // Unlisted values, including any new enum member, become "Reserved". The number
                // appended below still lets such a code be identified.
                default:
                    name = "Reserved";
                    break;
            }

            // Casting to ushort prints the underlying value as four zero-padded uppercase hex
            // digits; for example, a value of 10 becomes "0x000A". If the enum's underlying type
            // is wider than 16 bits, only the low 16 bits are printed.
            return $"{name} (0x{(ushort)type:X4})";
        }
    }
}
