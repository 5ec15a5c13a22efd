/*
 * Reads a one-byte mode flag. Enabled is true only when Data[0] is exactly 1, so values such as 2
 * or 255 read as false.
 */
using System;
using Privito.Leaves;

namespace Privito.Discovering.Hif
{
    public class Va6001ModeLeaf : Leaf
    {
        public Va6001ModeLeaf()
            : base(LeafAddresses.Va6001Mode, 1)
        { }

        public Boolean Enabled
        {
            get
            {
                CheckIsValid();

                return Data[0] == 1;
            }
        }
    }
}
