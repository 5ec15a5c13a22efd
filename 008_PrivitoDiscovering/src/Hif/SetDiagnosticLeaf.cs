/*
 * Builds a one-byte diagnostic leaf preset to true, stored as byte 1, and reads that byte back as
 * a bool.
 */
using System;
using Privito.Leaves;

namespace Privito.Discovering.Hif
{
    public class SetDiagnosticLeaf : Leaf
    {
        public SetDiagnosticLeaf() : base(LeafAddresses.SetDiagnostic, 1)
        {
            Data = new byte[1];
            Data[0] = Convert.ToByte(true);
        }

        public bool Value
        {
            get
            {
                CheckIsValid();
                // Any nonzero byte reads as true.
                return Convert.ToBoolean(Data[0]);
            }
        }
    }
}
