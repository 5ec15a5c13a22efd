/*
 * Models a chip pin as a topology connector whose entity is the chip itself, told apart by its
 * PinType.
 */
using System;
using Privito.Abstractions;


namespace ValUE.Business.Topology
{
    public class PinConnector : TopologyConnector<Chip>
    {
        public PinConnector(TopologyChipNode chip) : base(chip.Chip, chip)
        {
            AffectsPlacement = true;
        }

        public PinType Type { get; set; }

        public override string Description
        {
            get
            {
                return $"Pin {Type}";
            }
        }

        /// <summary>
        /// Only HdmiOut and I2sOut count as outputs.
        /// </summary>
        public bool IsOut => Type == PinType.HdmiOut || Type == PinType.I2sOut; 
    }
}
