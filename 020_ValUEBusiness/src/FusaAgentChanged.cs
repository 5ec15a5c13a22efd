/*
 * Message published by an agent's property setters, carrying the agent and the nameof-based name
 * of the changed property.
 */
using Privito.Common;

namespace ValUE.Business
{
    public class FusaAgentChanged
    {
        public string Property { get; }

        public FusaAgentBase Agent { get; private set; }

        public FusaAgentChanged(FusaAgentBase agent, string property)
        {
            Property = property;
            Agent = agent;
        }
    }
}
