/*
 * Pin pull setting; Up is zero and therefore the default value.
 */
namespace Privito.Abstractions
{
    public enum GpioPullState
    {
        Up,
        Down,
        Open
    }
}
