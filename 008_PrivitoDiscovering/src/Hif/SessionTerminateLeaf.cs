/*
 * Terminates a session by its one-byte id, and SID reads that byte back after validation.
 */
using Privito.Leaves;

namespace Privito.Discovering.Hif
{
    public class SessionTerminateLeaf : Leaf
    {
        public SessionTerminateLeaf(byte sid)
            : base((LeafAddress)LeafAddresses.SessionTerminate, 1)
        {
            Data = new byte[] { sid };
        }

        public byte SID
        {
            get
            {
                CheckIsValid();
                return Data[0];
            }
        }
    }
}
