/*
 * Maps the first data byte of the link mode leaf to a LinkMode value and throws for bytes it does
 * not map.
 */
using System;
using Privito.Abstractions;
using Privito.Leaves;

namespace Privito.Discovering.Hif
{
    public class LinkModeLeaf : Leaf
    {
        public LinkModeLeaf()
            : base(LeafAddresses.LinkMode, 1)
        {
        }

        public LinkMode Mode
        {
            get
            {
                CheckIsValid();
                switch (Data[0])
                {
                    case 1:
                        return LinkMode.Netmate1;
                    case 2:
                        return LinkMode.Netmate2;
                    case 3:
                        return LinkMode.Annapurna;
                    default:
                        // Byte 0 and anything above 3 land here; the message prints the byte as
                        // eight hex digits, e.g. 0x00000004.
                        throw new Exception(string.Format("Unknown LinkMode value: 0x{0:X8}", Data[0]));
                }
            }
        }
    }
}
