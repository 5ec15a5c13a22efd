/*
 * Reads or builds the one-byte BIST error indication leaf, which selects the error pin output
 * type. The value constructor fills Data directly with the chosen byte, while the default
 * constructor leaves it for a device reply.
 */
using System;
using Privito.Abstractions;
using Privito.Leaves;

namespace Privito.Discovering.Hif
{
    public class BistErrorIndicationLeaf : Leaf
    {
        public BistErrorIndicationLeaf() : base(LeafAddresses.BistErrorIndication, 1) { }

        public BistErrorIndicationLeaf(byte value) : base(LeafAddresses.BistErrorIndication, 1)
        {
            Data = new[] { value };
        }

        public ErrorPinOutputType Mode
        {
            get
            {
                CheckIsValid();
                // Codes 0, 1 and 2 map to Disabled, Level and Pulse. Any other code throws with
                // the leaf address and the raw byte rather than guessing a mode.
                switch (Data[0])
                {
                    case 0:
                        {
                            return ErrorPinOutputType.Disabled;
                        }
                    case 1:
                        {
                            return ErrorPinOutputType.Level;
                        }
                    case 2:
                        {
                            return ErrorPinOutputType.Pulse;
                        }
                    default:
                        throw new Exception($"Error parsing response leaf {Address}: Unrecognized ErrorOutputPinMode {Data[0]}.");
                }
            }
        }
    }
}
