/*
 * Switches between Rif and Dbg mode through a one-byte leaf: the mode constructor writes 0x01 or
 * 0x00 into Data, and Mode decodes that byte back.
 */
using System;
using Privito.Abstractions;
using Privito.Leaves;

namespace Privito.Discovering.Hif
{
    public class RifDbgSelectorLeaf : Leaf
    {
        public const byte RifValue = 0x01;
        public const byte DbgValue = 0x00;

        public RifDbgSelectorLeaf() : base((LeafAddress)LeafAddresses.RifDbgSelector, 0x01) { }

        public RifDbgSelectorLeaf(RifDbgSelectorMode mode) : this()
        {
            switch (mode)
            {
                case RifDbgSelectorMode.RifMode:
                    Data = new[] { RifValue };
                    break;
                case RifDbgSelectorMode.DbgMode:
                    Data = new[] { DbgValue };
                    break;
                default:
                    // Enum values other than the two modes are rejected at construction.
                    throw new ArgumentException(@"Unknown RifBaseSelectorMode enum member: " + mode);
            }
        }

        public RifDbgSelectorMode Mode
        {
            get
            {
                CheckIsValid();

                switch (Data[0])
                {
                    case DbgValue:
                        return RifDbgSelectorMode.DbgMode;
                    case RifValue:
                        return RifDbgSelectorMode.RifMode;
                    default:
                        // A reply byte other than 0x00 or 0x01 throws instead of mapping to a
                        // default mode.
                        throw new ArgumentException(@"Could not parse RifBaseSelectorMode: " + Data[0]);
                }
            }
        }
    }
}
