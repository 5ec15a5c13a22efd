using System;
using Privito.Communication;

namespace ValUE.Business
{
    public static class InterfaceStatusExtensions
    {
        /// <summary>
        /// Disabled, Enabled, Locked and Unlocked use their enum names; an unlisted value throws.
        /// </summary>
        public static string ToText(this InterfaceStatus state)
        {
            switch (state)
            {
                case InterfaceStatus.NotAvailable: return "N/A";
                case InterfaceStatus.Disabled:
                case InterfaceStatus.Enabled:
                case InterfaceStatus.Unlocked:
                case InterfaceStatus.Locked: return state.ToString();
            }
            throw new ArgumentException("Unknown enum member: " + state.ToString());
        }
    }
}
