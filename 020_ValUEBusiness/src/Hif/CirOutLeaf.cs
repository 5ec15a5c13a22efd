/*
 * Reads a one-byte leaf at the CIROut_Enabled address; Enabled validates it first and treats any
 * nonzero byte as true.
 */
using System;
using Privito.Discovering.Hif;
namespace ValUE.Business.Hif
{
    public class CirOutLeaf : Leaf
    {
        public CirOutLeaf()
            : base(LeafAddresses.CIROut_Enabled, 1)
        {
        }

        public bool Enabled
        {
            get
            {
                CheckIsValid();
                return Convert.ToBoolean(Data[0]);
            }
        }
    }
}
