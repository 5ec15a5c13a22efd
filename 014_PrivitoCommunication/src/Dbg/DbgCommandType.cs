/*
 * Int command kinds in order: read 0, write 1, burn 2, verify 3.
 */
namespace Privito.Communication.Dbg;

public enum DbgCommandType
{
    Read,
    Write,
    Burn,
    Verify
}
