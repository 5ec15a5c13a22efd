/*
 * Plain holder for the name, description and MAC text of one network adapter.
 */
namespace Privito.Communication.Ethernet.Native
{
    public class AdapterInfo
    {
        public string Name;
        public string Description;
        public string Mac;
    }
}
