/*
 * Serial device name prefixes, in Windows and Linux styles.
 */
namespace Privito.Communication
{
    public enum UartPrefix
    {
        COM = 0,
        ttyUSB = 1,
        ttyS = 2,
    }
}
