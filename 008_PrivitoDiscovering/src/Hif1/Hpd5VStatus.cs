/*
 * Five byte fields holding hot-plug and 5 V status readings.
 */
namespace Privito.Discovering.Hif1;

public struct Hpd5VStatus
{
    public byte FiveVoltsToHdbt;
    public byte RxSense;
    public byte FiveVoltsFromHdmi;
    public byte BypassHpd;
    public byte CurrentHpd;
}
