/*
 * Two message classes with the same shape, each carrying one APhyBist instance; only the class
 * name tells a loaded configuration from received data.
 */
namespace ValUE.Business
{
    public class APhyBistConfigLoaded
    {
        public APhyBistConfigLoaded(APhyBist bist)
        {
            APhyBist = bist;
        }

        public APhyBist APhyBist { get; private set; }

    }

    public class APhyBistDataRecieved
    {
        public APhyBistDataRecieved(APhyBist bist)
        {
            APhyBist = bist;
        }

        public APhyBist APhyBist { get; private set; }
    }
}
