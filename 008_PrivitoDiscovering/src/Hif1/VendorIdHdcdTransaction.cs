/*
 * Reads the vendor ID HDCD entity as one word and wraps the raw reply in VendorId.
 */
using Privito.Abstractions;

namespace Privito.Discovering.Hif1
{
    public class VendorIdHdcdTransaction : ReadHdcdTransaction
    {
        public VendorIdHdcdTransaction()
            : base(HdcdEntityId.VENDOR_ID)
        {
        }

        public VendorId VendorId => new VendorId(Data);
    }
}
