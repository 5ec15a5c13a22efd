/*
 * Output types as plain values; Disabled is 0 and so the default.
 */
namespace Privito.Abstractions
{
    public enum ErrorPinOutputType
    {
        Disabled,
        HighImpedance,
        Level,
        Pulse,
        Sink,
        Source,
    }
}
