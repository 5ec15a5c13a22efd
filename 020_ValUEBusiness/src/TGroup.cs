/*
 * Holds one adaptor group of a chip and keeps its TAdaptor list in step with the adaptor bitmap;
 * PortId is derived from the group id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Privito.Abstractions;
using Privito.Common;
using Privito.DeviceTree;
using Privito.Discovering;

namespace ValUE.Business
{
    /// <summary>
    /// Represents an adapter group, containing logical adapters with the same id associated with device chip.
    /// </summary>
    public class TGroup
    {
        private TAdaptorBitmap _bitmap;

        public Chip Chip { get; }

        public ushort Id { get; }

        /// <summary>
        /// Takes the upper bits of the id: 0x804A shifted right by 6 gives 0x201 (513).
        /// </summary>
        public ushort PortId => (ushort)(Id >> 6);
        
        public TAdaptorBitmap TAdaptorBitmap
        {
            get { return _bitmap; }
            set
            {
                // The list is rebuilt only when the bitmap value changes; the old TAdaptor objects
                // are discarded, so references held elsewhere stop matching TAdaptors.
                if (_bitmap.Value != value.Value)
                {
                    _bitmap = value;

                    _adaptors.Clear();
                    foreach (var type in value.Types)
                    {
                        _adaptors.Add(new TAdaptor(this, type));
                    }
                }
            }
        }

        public IEnumerable<TAdaptor> TAdaptors => _adaptors;

        /// <summary>
        /// Set only by the TGroupInfo constructor; it stays zero otherwise.
        /// </summary>
        public uint PartnerTGroupId { get; }

        /// <summary>
        /// Initialised before any constructor body runs, so the bitmap setter called from the
        /// constructor can fill it.
        /// </summary>
        private List<TAdaptor> _adaptors = new List<TAdaptor>();

        /// <summary>
        /// Creates an instance of TGroup with an explicitly specified adapter bitmap.
        /// </summary>
        public TGroup(Chip chip, ushort id, TAdaptorBitmap bitmap)
        {
            Chip = chip;
            Id = id;
            TAdaptorBitmap = bitmap;
        }

        public TGroup(Chip chip, TGroupInfo info) : this(chip, info.Id, info.TAdaptorBitmap)
        {
            PartnerTGroupId = info.PartnerTGroupId;
        }

        public bool SupportsTAdaptor(TAdaptorType type)
        {
            return TAdaptorBitmap.Types.Contains(type);
        }
    }
}
