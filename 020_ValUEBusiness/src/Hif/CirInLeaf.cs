/*
 * Reads a one-byte leaf at the CIRIn_Enabled address; Enabled validates it first and treats any
 * nonzero byte as true.
 */
using System;
using Privito.Discovering.Hif;
namespace ValUE.Business.Hif
{
    public class CirInLeaf : Leaf
    {
        public CirInLeaf()
            : base(LeafAddresses.CIRIn_Enabled, 1)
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
