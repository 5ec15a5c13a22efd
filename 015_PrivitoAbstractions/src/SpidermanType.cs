/*
 * Two members by position; A is zero, B is one.
 */
namespace Privito.Abstractions
{
    public enum SpidermanType
    {
        A,
        B
    }
}
