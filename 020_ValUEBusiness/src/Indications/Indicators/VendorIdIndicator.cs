/*
 * Reads the vendor id of an Ayalon chip. It prefers the leaf read when Vcp over NextGen is
 * supported, falls back to the Hif1 transaction, and otherwise returns null.
 */
namespace ValUE.Business.Indications.Indicators
{
    using Privito.Abstractions;
    using Privito.Communication;
    using Privito.Discovering.Hif;
    using Privito.Discovering.Hif1;

    public class VendorIdIndicator : Indicator<VendorId?>
    {
        public VendorIdIndicator()
        {
            SupportingFamily = new System.Collections.Generic.List<ChipFamily>() { ChipFamily.Ayalon };
        }

        public override string Name => "Vendor Id";

        protected override VendorId? ReadValue()
        {
            // The Hif1 check below uses the active transport's protocol rather than
            // Context.Chip.Protocol.
            ProtocolType protocol = Context.Chip.ActiveTransport.Protocol;

            if (Context.Chip.Family == ChipFamily.Ayalon)
            {
                // The NextGen flag is tested before Hif1, which is the reverse of the product type
                // read, so a chip with both takes the leaf.
                if (Context.AyalonVcpOverNextGenSupported)
                {
                    return HifReadLeaf<VendorIdLeaf>(x => x.VendorId);
                }

                if (protocol.SupportsHif1())
                {
                    return Hif1ReadTransaction<VendorIdHdcdTransaction>(x => x.VendorId);
                }
            }

            return default(VendorId?);
        }
    }
}
