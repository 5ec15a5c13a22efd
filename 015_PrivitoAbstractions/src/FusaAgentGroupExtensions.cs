/*
 * Maps each FusaAgentGroup member listed here to a spaced, readable label for display. Acronym
 * groups such as I2C, GPIO, CSI, ACMP and SPI keep their short upper-case names.
 */
namespace Privito.Abstractions
{
    using System;

    public static class FusaAgentGroupExtensions
    {
        public static string GetDisplayName(this FusaAgentGroup group)
        {
            switch (group)
            {
                case FusaAgentGroup.DeviceGen:
                    return "Device Gen";
                case FusaAgentGroup.DeviceSense:
                    return "Device Sense";
                case FusaAgentGroup.I2C:
                    return "I2C";
                case FusaAgentGroup.GPIO:
                    return "GPIO";
                case FusaAgentGroup.ClockService:
                    return "Clock Service";
                case FusaAgentGroup.CSI:
                    return "CSI";
                case FusaAgentGroup.ACMP:
                    return "ACMP";
                case FusaAgentGroup.SPI:
                    return "SPI";
                case FusaAgentGroup.GpioCommon:
                    return "GPIO Common";
                case FusaAgentGroup.ClockCommon:
                    return "Clock Common";
                case FusaAgentGroup.Controller:
                    return "Controller";
                // Any other value, such as an integer cast to the enum or a member with no case
                // here, throws InvalidOperationException instead of returning a blank label.
                default:
                    throw new InvalidOperationException($"FusaAgentGroup {group} is not supported");
            }
        }
    }
}
