/*
 * Forms one row of a virtual channel routing grid: one source port set against the 16 channel
 * columns, VC0 to VC15, of a CSI target. The constructor takes a snapshot of the owner's routes
 * whose source port has the same VCMappingsPortId as this row's port, and it wraps each route in a
 * mapping view model. Each column getter searches that snapshot by target channel id. Refresh
 * passes through to every mapping in the snapshot.
 */
using System.Collections.Generic;
using System.Linq;
using ValUE.Business;

namespace ValUE.ViewModels
{
    public class VcRoutesRowViewModel : ViewModelBaseExtended
    {
        ChipPort _sourcePort;
        CsiPort _targetPort;
        VirtualChannelsViewModel _owner;
        public IEnumerable<VirtualChannelMappingViewModel> Mappings;
        public VcRoutesRowViewModel(VirtualChannelsViewModel owner, ChipPort sourcePort, CsiPort targetPort)
        {
            _sourcePort = sourcePort;
            _targetPort = targetPort;
            _owner = owner;

            // Ports are matched by VCMappingsPortId, not by reference. ToList fixes the set, so
            // routes added to the manager later are not shown until a new row is built.
            Mappings = _owner.VCRoutesManager
                .Routes
                .Where(x => x.Src.Port.VCMappingsPortId == _sourcePort.VCMappingsPortId)
                .Select(x => new VirtualChannelMappingViewModel(owner, x))
                .ToList();

        }
        public string PortName
        {
            get
            {
                return _sourcePort.ToString();
            }
        }

        #region VC Columns

        /// <summary>
        /// Each column index is the target channel id to look up; the getters do not cache, so each
        /// read searches the list again.
        /// </summary>
        public VirtualChannelMappingViewModel VC0
        {
            get
            {
                return GetMappingById(0);
            }
        }
        public VirtualChannelMappingViewModel VC1
        {
            get
            {
                return GetMappingById(1);
            }
        }
        public VirtualChannelMappingViewModel VC2
        {
            get
            {
                return GetMappingById(2);
            }
        }
        public VirtualChannelMappingViewModel VC3
        {
            get
            {
                return GetMappingById(3);
            }
        }
        public VirtualChannelMappingViewModel VC4
        {
            get
            {
                return GetMappingById(4);
            }
        }
        public VirtualChannelMappingViewModel VC5
        {
            get
            {
                return GetMappingById(5);
            }
        }
        public VirtualChannelMappingViewModel VC6
        {
            get
            {
                return GetMappingById(6);
            }
        }
        public VirtualChannelMappingViewModel VC7
        {
            get
            {
                return GetMappingById(7);
            }
        }
        public VirtualChannelMappingViewModel VC8
        {
            get
            {
                return GetMappingById(8);
            }
        }
        public VirtualChannelMappingViewModel VC9
        {
            get
            {
                return GetMappingById(9);
            }
        }
        public VirtualChannelMappingViewModel VC10
        {
            get
            {
                return GetMappingById(10);
            }
        }
        public VirtualChannelMappingViewModel VC11
        {
            get
            {
                return GetMappingById(11);
            }
        }
        public VirtualChannelMappingViewModel VC12
        {
            get
            {
                return GetMappingById(12);
            }
        }
        public VirtualChannelMappingViewModel VC13
        {
            get
            {
                return GetMappingById(13);
            }
        }
        public VirtualChannelMappingViewModel VC14
        {
            get
            {
                return GetMappingById(14);
            }
        }
        public VirtualChannelMappingViewModel VC15
        {
            get
            {
                return GetMappingById(15);
            }
        }

        #endregion

        public void Refresh()
        {
            // Only mappings captured at construction are refreshed; a route missing from the
            // snapshot never appears here.
            foreach (var vc in Mappings)
            {
                vc.Refresh();
            }
        }

        VirtualChannelMappingViewModel GetMappingById(int v)
        {
            // Returns null when no route targets channel v, and returns the first in route order
            // when several do. Example: with mappings that target ids 0 and 3, VC0 and VC3 return
            // them and VC1 returns null, which leaves an empty cell.
            return Mappings.FirstOrDefault(x => x.Target.Entity.Id == v);
        }
    }
}
