/*
 * Pin direction; Input is zero, so a default value reads as input.
 */
namespace Privito.Abstractions
{
    public enum GpioMode
    {
        Input,
        Output
    }
}
