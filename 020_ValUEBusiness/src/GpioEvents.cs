/*
 * GPIO message classes. Two report a configuration applied to or loaded for a Gpio. The rest
 * report route changes on a Link, and the add and remove messages also name the GpioRoute.
 */
namespace ValUE.Business
{
    public class GpioConfigurationApplied
    {
        public Gpio Gpio { get; private set; }
        
        public GpioConfigurationApplied(Gpio entity)
        {
            Gpio = entity;
        }

        /// <summary>
        /// Leaves Gpio null, so handlers must allow for a message that names no specific Gpio.
        /// </summary>
        public GpioConfigurationApplied()
        {
        }
    }

    public class GpioConfigurationLoaded
    {
        public Gpio Gpio { get; private set; }
        
        public GpioConfigurationLoaded(Gpio entity)
        {
            Gpio = entity;
        }

        /// <summary>
        /// As with the applied message, this constructor leaves Gpio null.
        /// </summary>
        public GpioConfigurationLoaded()
        {
        }
    }

    /// <summary>
    /// Carries only the Link, unlike the add and remove messages, which also carry the route.
    /// </summary>
    public class GpioPhyRoutesChanged
    {
         public Link Link { get; private set; }
        
        public GpioPhyRoutesChanged(Link l)
        {
            Link = l;
        }
    }

    public class GpioPhyRouteAdded
    {
        public Link Link { get; private set; }

        public GpioRoute Route { get; private set; }
 
    public GpioPhyRouteAdded(Link l, GpioRoute r)
    {
        Link = l;         
        Route = r;
    }
}

    public class GpioPhyRouteRemoved
    {
        public Link Link { get; private set; }
     
        public GpioRoute Route { get; private set; }
 
        public GpioPhyRouteRemoved(Link l, GpioRoute r)
        {
            Link = l;         
            Route = r;
        }   
    }
}
