/*
 * Abstract base that describes a flash layout's banks from one of two sources: an XML element or a
 * parsed FlashHeaderImage. Each constructor sets only its own source, leaving XmlData or
 * ImageDescriptor null. Name and Editions check XmlData to choose between the two sources.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Privito.Abstractions;
using Privito.Common;

namespace Privito.Images
{
    public abstract class FlashStructureDescriptor
    {
        public FlashStructureDescriptor(XElement xml)
        {
            XmlData = new XmlData(xml);
            var banks = new List<FlashHeaderBankDefinition>();
            // Bank elements are read in document order, and each is given the previous definition
            // so that a missing start address follows on from it.
            foreach (var element in xml.Elements("Bank"))
            {
                var bank = FlashHeaderBankDefinition.CreateFrom(element, banks.LastOrDefault());
                banks.Add(bank);
            }

            Banks = banks;
        }

        public FlashStructureDescriptor(FlashHeaderImage imageDescriptor)
        {
            this.ImageDescriptor = imageDescriptor;
            Banks = imageDescriptor.Banks.Select(x => FlashHeaderBankDefinition.CreateFrom(x)).ToList();
        }

        public FlashHeaderImage ImageDescriptor { get; set; }
        public XmlData XmlData { get; set; }
        public virtual ChipFamily HeaderFamily => ChipFamily.Unknown;
        /// <summary>
        /// Splits the Edition value on commas without trimming; when XmlData or the value is null,
        /// this gives an empty array.
        /// </summary>
        public string[] Editions => XmlData?.GetOrDefault<string>("@Edition")?.Split(',') ?? Array.Empty<string>();
        public string HeaderFamilyName => HeaderFamily.GetOfficialName();

        public string Name => XmlData != null
            ? XmlData.Get<string>("@Name")
            : ImageDescriptor.FilePath;

        public List<FlashHeaderBankDefinition> Banks { get; }
    }

}
