/*
 * Message with no payload; its type alone signals the change.
 */
namespace ValUE.Business
{
    public class TbaConfigurationPropertyChanged
    {
        public TbaConfigurationPropertyChanged()
        {
        }
    }
}
