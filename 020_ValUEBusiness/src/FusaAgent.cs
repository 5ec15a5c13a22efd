/*
 * Models functional-safety agents on a chip, each identified by an integer Id taken from a
 * chip-specific enum value. The shared base keeps status, selection and hardware flags. Whenever
 * one of them actually changes, it publishes a FusaAgentChanged message through EventAggregator,
 * naming the property that changed. The two subclasses differ only in which enum supplies the Id
 * and which prefix they strip to form a default display name.
 */
using System;
using Privito.Abstractions;
using Privito.Communication.APhy;
using Tools.Common;
using Privito.Common.PubSubEvents;

namespace ValUE.Business
{
    public abstract class FusaAgentBase
    {
        private FusaAgentTestsStatus? _operationalTestStatus;
        private FusaAgentTestsStatus? _selfCheckTestStatus;
        private bool _isSelected;
        private bool _isHw;

        public abstract string Name { get; }

        public FusaAgentBase(Chip chip, int id, FusaAgentGroup group)
        {
            Chip = chip;            
            Id = id;
            Group = group;
        }

        public Chip Chip { get; }

        public int Id { get; }

        /// <summary>
        /// Single-bit mask for this agent; for example, Id 3 gives 8. For an int the shift count is
        /// taken modulo 32, so Id 35 also gives 8.
        /// </summary>
        public int Mask => 1 << Id;

        public FusaAgentTestsStatus? OperationalTestStatus
        {
            get => _operationalTestStatus;
            set
            {
                // Publishes only on a real change, so assigning the same value, including null
                // over null, raises no event.
                if (_operationalTestStatus != value)
                {
                    _operationalTestStatus = value;
                    EventAggregator.Publish(new FusaAgentChanged(this, nameof(OperationalTestStatus)));
                }
            }
        }

        public FusaAgentTestsStatus? SelfCheckTestStatus
        {
            get => _selfCheckTestStatus;
            set
            {
                if (_selfCheckTestStatus != value)
                {
                    _selfCheckTestStatus = value;
                    EventAggregator.Publish(new FusaAgentChanged(this, nameof(SelfCheckTestStatus)));
                }
            }
        }

        public bool IsSelected
        {
            get => _isSelected;
            set
            {
                if (_isSelected != value)
                {
                    _isSelected = value;
                    EventAggregator.Publish(new FusaAgentChanged(this, nameof(IsSelected)));
                }
            }
        }

        public bool IsHw 
        {
            get => _isHw;
            set
            {
                if (_isHw != value)
                {
                    _isHw = value;
                    EventAggregator.Publish(new FusaAgentChanged(this, nameof(IsHw)));
                }
            }
        }

        public FusaAgentGroup Group { get; private set; }
        
        public string GroupName => Group.GetDisplayName();
    }

    public class FusaAgentVa7044 : FusaAgentBase
    {
        private string _name;
        /// <summary>
        /// The agent enum value is cast to int to become the base Id, and so it also sets the Mask
        /// bit.
        /// </summary>
        public FusaAgentVa7044(Chip chip, CyletraFusaSm7044E agent, FusaAgentGroup group, string name = null) : base(chip, (int)agent, group)
        {
            Agent = agent;
            _name = name;
        }

        public CyletraFusaSm7044E Agent { get; }
 
        public override string Name
        {
            get
            {
                // An explicit non-empty name overrides the enum-derived one; a null or empty name
                // falls back to the enum name.
                if (!string.IsNullOrEmpty(_name))
                    return _name;

                // Replace removes every occurrence of the prefix, so a member named
                // FUSA_SM_7044_ABC displays as ABC.
                return Agent.ToString().Replace("FUSA_SM_7044_", string.Empty) ?? "";
            }
        }
    }

    public class FusaAgentVa7031 : FusaAgentBase
    {
        private string _name;
        public FusaAgentVa7031(Chip chip, CyletraFusaSm7031E agent, FusaAgentGroup group, string name = null) : base(chip, (int)agent, group)
        {
            Agent = agent;
            _name = name;
        }

        public CyletraFusaSm7031E Agent { get; }
 
        public override string Name
        {
            get
            {
                if (!string.IsNullOrEmpty(_name))
                    return _name;

                // Same fallback as the 7044 agent, stripping the 7031 prefix from the enum member
                // name instead.
                return Agent.ToString().Replace("FUSA_SM_7031_", string.Empty) ?? "";
            }
        }
    }
}
