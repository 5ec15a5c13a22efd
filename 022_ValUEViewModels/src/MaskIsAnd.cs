/*
 * A byte-sized choice between OR, at 0, and AND, which takes 1 implicitly.
 */
namespace ValUE.ViewModels
{
    public enum MaskIsAnd : byte
    {
        OR = 0,
        AND
    }
}
