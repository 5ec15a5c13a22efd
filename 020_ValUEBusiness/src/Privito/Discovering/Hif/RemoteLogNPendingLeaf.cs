using Privito.Leaves;

namespace Privito.Discovering.Hif
{
    public class RemoteLogNPendingLeaf : Leaf
    {
        /// <summary>
        /// Init an empty instance
        /// </summary>
        public RemoteLogNPendingLeaf() : base(LeafAddresses.RemoteLogNPending, 1)
        {
            // The parameterless constructor defaults to 3 buffers instead of leaving the data
            // empty.
            Init(3);
        }

        /// <summary>
        /// Init instance and set data
        /// </summary>
        public RemoteLogNPendingLeaf(byte sgBuffers) : base(LeafAddresses.RemoteLogNPending, 1)
        {
            Init(sgBuffers);
        }

        /// <summary>
        /// The block is a single byte holding the buffer count, in the range 0 to 255.
        /// </summary>
        public void Init(byte sgBuffers)
        {
            Data = new byte[]
            {
                sgBuffers,
            };
        }

        /// <summary>
        /// Send this count of buffers and stop
        /// </summary>
        public byte SgBuffers
        {
            get
            {
                CheckIsValid();
                return Data[0];
            }
        }
    }
}
