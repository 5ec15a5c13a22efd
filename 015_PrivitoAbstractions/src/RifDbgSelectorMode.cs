/*
 * Selector mode; RifMode and DbgMode alias Rif and Dbg, Base is two.
 */
namespace Privito.Abstractions
{
    public enum RifDbgSelectorMode
    {
        Rif,
        Dbg,
        Base,
        RifMode = Rif,
        DbgMode = Dbg,
    }
}
