/*
 * Builds the leaf that starts a diagnostic, preloaded so that sending it writes true.
 */
using System;
using Privito.Discovering.Hif;

namespace ValUE.Business.Hif
{
    public class SetDiagnosticLeaf : Leaf
    {
        public SetDiagnosticLeaf()
            : base(LeafAddresses.SetDiagnostic, 1)
        {
            // Data is filled here so that a freshly built leaf can be passed to Set with no
            // further setup.
            Data = new byte[1];
            Data[0] = Convert.ToByte(true);
        }

        public bool Value
        {
            get
            {
                CheckIsValid();

                return Convert.ToBoolean(Data[0]);
            }
        }
    }
}
