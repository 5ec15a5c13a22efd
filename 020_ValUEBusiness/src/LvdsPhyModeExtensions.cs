/*
 * Gives display text for an LvdsPhyMode: NotAvailable shows as "N/A", the six listed modes show
 * their enum names, and any other value throws ArgumentException, so new enum members need a case
 * here.
 */
using System;
using Privito.Communication;

namespace ValUE.Business
{
    public static class LvdsPhyModeExtensions
    {
        public static string ToText(this LvdsPhyMode mode)
        {
            switch (mode)
            {
                case LvdsPhyMode.NotAvailable: return "N/A";
                case LvdsPhyMode.Single:
                case LvdsPhyMode.Dual:
                case LvdsPhyMode.Twin:
                case LvdsPhyMode.DPhy:
                case LvdsPhyMode.CphyCsi2:
                case LvdsPhyMode.CphyCsi1: return mode.ToString();
            }
            throw new ArgumentException("Unknown enum member: " + mode.ToString());
        }
    }
}
