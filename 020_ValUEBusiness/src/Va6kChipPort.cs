/*
 * A chip port with an undefined side that also lists external devices and groups, both starting as
 * empty arrays rather than null.
 */
using Privito.Abstractions;
using Privito.Common;

namespace ValUE.Business
{
    public class Va6kChipPort : ChipPort
    {
        public ushort[] ExternalDevices { get; set; } = new ushort[0];
        public uint[] ExternalTGroups { get; set; } = new uint[0];

        public Va6kChipPort(Chip chip, ushort id, LinkType type, bool enabled)
            : base(chip, id, type, PortSide.Undefined, enabled)
        {
        }
    }
}
