/*
 * Reads the Ayalon product type HDCD entity as one word and takes the first two reply bytes as
 * ProductType.
 */
using Privito.Abstractions;
using Privito.Communication.Utils;

namespace Privito.Discovering.Hif1
{
    public class ProductTypeAyalonHdcdTransaction : ReadHdcdTransaction
    {
        public ProductTypeAyalonHdcdTransaction()
            : base(HdcdEntityId.DMXV_PRODUCT_TYPE)
        {
        }

        public ProductType Type => (ProductType)Packer.GetUInt16(Data, 0);
    }
}
