/*
 * Groups per-channel nullable Mse and MaxError readings.
 */
namespace ValUE.Business.Monitoring
{
    public class DanErrorInfo
    {
        public Privito.Abstractions.Channels<int?> Mse { get; set; }

        public Privito.Abstractions.Channels<int?> MaxError { get; set; }
    }
}
