/*
 * Clock frequency settings as plain enum values counted from 0, so None is also the default value.
 */
namespace Privito.Abstractions
{
    public enum ClockFrequency
    {
        None,
        Clock_125_MHz,
        Clock_167_MHz,
        Clock_250_MHz,
        Clock_333_Mhz,
        Mhz200,
        Mhz330,
        Mhz400,
        Autoselect,
        DedicatedClockFreq,
        ParallelFreq,
        SerialFreq,
        Pclk1Div4,
    }
}
