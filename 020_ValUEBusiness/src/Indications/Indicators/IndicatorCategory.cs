/*
 * Groups indicators by area, such as GPIO, system, port or HDCP.
 */
namespace ValUE.Business.Indications.Indicators
{
    public enum IndicatorCategory
    {
        GPIO,        
        ConfigPin,
        HDCDE,
        System,
        Port,
        Vlc,
        Hdcp
    }
}
