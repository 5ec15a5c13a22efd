/*
 * Pairs a chip with a protocol and rejects ProtocolType.None and a null chip. Building it sets
 * IsLocal on the passed chip object itself, so the flag is visible wherever that object is shared.
 */
using System;
using Privito.Communication;

namespace Privito.Discovering
{
    public class LocalInfo
    {
        public ProtocolType Protocol { get; }

        public ChipInfo Chip { get; }

        public LocalInfo(ProtocolType protocol, ChipInfo chip)
        {
            if (protocol == ProtocolType.None)
            {
                throw new ArgumentException(string.Format("Protocol can not be {0}.", protocol), "protocol");
            }

            this.Protocol = protocol;
            if (chip == null)
            {
                throw new ArgumentNullException("chip");
            }

            this.Chip = chip;
            this.Chip.IsLocal = true;
        }
    }
}
