/*
 * Bundles a chip with an optional link status for each of four channels, A to D, into one object
 * whose values are fixed at construction and cannot change afterwards.
 */
using ValUE.Business;
using Privito.Abstractions;

namespace ValUE.ViewModels
{
    public class LinkStatusPropertyChanged
    {
        public LinkStatusPropertyChanged(Chip chip, Va70xxLinkStatus? chA, Va70xxLinkStatus? chB, Va70xxLinkStatus? chC, Va70xxLinkStatus? chD)
        {
            Chip = chip;
            ChALinkStatus = chA;
            ChBLinkStatus = chB;
            ChCLinkStatus = chC;
            ChDLinkStatus = chD;
        }

        public Chip Chip { get; }
        /// <summary>
        /// Null means no status was given for this channel.
        /// </summary>
        public Va70xxLinkStatus? ChALinkStatus { get;  }
        public Va70xxLinkStatus? ChBLinkStatus { get;  }
        public Va70xxLinkStatus? ChCLinkStatus { get;  }
        public Va70xxLinkStatus? ChDLinkStatus { get;  }
    }
}
