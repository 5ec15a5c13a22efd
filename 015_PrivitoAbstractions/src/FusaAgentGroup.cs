/*
 * Eleven agent groups numbered by declaration order, DeviceGen at zero through Controller at ten.
 */
namespace Privito.Abstractions
{
    public enum FusaAgentGroup
    {
        DeviceGen,
        DeviceSense,
        I2C,
        GPIO,
        ClockService,
        CSI,
        ACMP,
        ClockCommon,
        GpioCommon,
        SPI,
        Controller
    }
}
