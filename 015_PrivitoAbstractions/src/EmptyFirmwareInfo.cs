/*
 * Provides one shared placeholder with family None, whose Deserialize ignores its input. The
 * private constructor makes Instance the only object.
 */
namespace Privito.Abstractions
{
    public class EmptyFirmwareInfo : FirmwareInfo
    {
        private EmptyFirmwareInfo()
        {
        }

        public static readonly EmptyFirmwareInfo Instance = new EmptyFirmwareInfo();

        public override ChipFamily Family => ChipFamily.None;

        public override void Deserialize(byte[] bytes)
        {
        }
    }
}
