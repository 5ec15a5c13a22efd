/*
 * Two directions; In is zero and the default value.
 */
namespace Privito.Abstractions
{
    public enum HdiDirection
    {
        In,
        Out
    }
}
