/*
 * Groups per-channel nullable Mae and MaxError readings.
 */
namespace ValUE.Business.Monitoring
{
    public class ErrorInfo
    {
        public Privito.Abstractions.Channels<int?> Mae { get; set; }

        public Privito.Abstractions.Channels<int?> MaxError { get; set; }
    }
}
