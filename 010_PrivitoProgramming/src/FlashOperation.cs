/*
 * Names the five flash operations: erase, burn, verify, load, dump.
 */
namespace Privito.Programming
{
    public enum FlashOperation
    {
        ERASE,
        BURN,
        VERIFY,
        LOAD,
        DUMP,
    }
}
