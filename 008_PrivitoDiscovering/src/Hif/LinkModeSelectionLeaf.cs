/*
 * Maps the first byte of the link mode selection leaf to a LinkMode; unlike the current-mode leaf,
 * 0 is a valid value here.
 */
using System;
using Privito.Abstractions;
using Privito.Leaves;

namespace Privito.Discovering.Hif
{
    public class LinkModeSelectionLeaf : Leaf
    {
        public LinkModeSelectionLeaf()
            : base(LeafAddresses.LinkModeSelection, 1)
        {
        }

        public LinkMode Mode
        {
            get
            {
                CheckIsValid();
                switch (Data[0])
                {
                    case 0:
                        return LinkMode.NotAvailable;
                    case 1:
                        return LinkMode.Netmate1;
                    case 2:
                        return LinkMode.Netmate2;
                    default:
                        // Any byte from 3 upward throws, so a value of 3 is rejected here even
                        // though the link mode leaf accepts it.
                        throw new Exception(string.Format("Unknown LinkMode value: 0x{0:X8}", Data[0]));
                }
            }
        }
    }
}
