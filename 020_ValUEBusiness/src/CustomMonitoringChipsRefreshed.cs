/*
 * Message with no payload; receiving it is the whole signal.
 */
namespace ValUE.Business
{
    public class CustomMonitoringChipsRefreshed
    {
        public CustomMonitoringChipsRefreshed()
        {
        }
    }
}
