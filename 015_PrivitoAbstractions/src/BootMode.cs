/*
 * Two boot modes; Eprom is the default value 0.
 */
namespace Privito.Abstractions
{
    public enum BootMode
    {
        Eprom,
        Hdmi,
    }
}
