/*
 * Reads the product type of an Ayalon chip and shows it as display text. RefreshValue passes a
 * refresh on to the base only when the chip's protocol supports Hif1 or Vcp. ReadValue then tries
 * the Hif1 transaction first and the leaf read second, and returns null when neither applies.
 */
namespace ValUE.Business.Indications.Indicators
{
    using Privito.Abstractions;
    using Privito.Communication;
    using Privito.Discovering.Hif;
    using Privito.Discovering.Hif1;

    public class ProductTypeIndicator : Indicator<ProductType?>
    {
        public ProductTypeIndicator()
        {
            // Ayalon is the only family listed as supporting this indicator.
            SupportingFamily = new System.Collections.Generic.List<ChipFamily>() { ChipFamily.Ayalon };
        }

        public override string Name => "Product Type";

        protected override void RefreshValue()
        {
            // If the chip supports neither protocol, the refresh is skipped here.
            if (Context.Chip.Protocol.SupportsHif1() || Context.Chip.Protocol.SupportsVcp())
            {
                base.RefreshValue();
            }
        }

        protected override ProductType? ReadValue()
        {
            if (Context.Chip.Family == ChipFamily.Ayalon)
            {
                if (Context.Chip.Protocol.SupportsHif1())
                {
                    // Hif1 is checked before the Vcp-over-NextGen flag, so a chip with both uses
                    // the transaction.
                    return Hif1ReadTransaction<ProductTypeAyalonHdcdTransaction>(x => x.Type);
                }

                if (Context.AyalonVcpOverNextGenSupported)
                {
                    return HifReadLeaf<ProductTypeLeaf>(x => x.ProductType);
                }
            }

            // For ProductType? the default is null.
            return default;
        }

        public override object FormatValue()
        {
            return CastValue().Value.GetDisplayText();
        }
    }
}
