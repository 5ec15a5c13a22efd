/*
 * Describes one bank of a flash header layout, built either from a parsed BankInfo or from a Bank
 * XML element, with defaults filling fields the XML leaves out.
 */
using System.Xml.Linq;
using Privito.Abstractions;
using Privito.Common;

namespace Privito.Images
{
    public class FlashHeaderBankDefinition
    {
        public uint Number { get; private set; }
        public BankType Type { get; private set; }
        public uint StartAddress { get; private set; }
        public uint Size { get; private set; }
        public uint ParentBank { get; private set; }
        public bool IsMandatory { get; private set; }

        /// <summary>
        /// For AQSPI banks the ParentBank field is reused, and its low byte is read as the target
        /// type; any other bank type gives null.
        /// </summary>
        public APhyConfigTargetType? APhyConfigTargetType
        {
            get
            {
                if (Type == BankType.AQSPI)
                {
                    return (APhyConfigTargetType)(byte)ParentBank;
                }
                else
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// When converting from a parsed header, only bank number 1 is marked mandatory.
        /// </summary>
        public static FlashHeaderBankDefinition CreateFrom(BankInfo bank)
        {
            return new FlashHeaderBankDefinition()
            {
                Number = bank.Number,
                Type = bank.Type,
                StartAddress = bank.StartAddress,
                Size = bank.SizeB,
                ParentBank = bank.ParentBankNumber,
                IsMandatory = bank.Number == 1,
            };
        }

        public static FlashHeaderBankDefinition CreateFrom(XElement xml, FlashHeaderBankDefinition previos)
        {
            var xmlData = new XmlData(xml);
            // Defaults the start address to just past the previous bank, so banks without
            // StartAddress pack back to back. For example, a previous bank at 0x1000 with size
            // 0x800 gives 0x1800, and the first bank gets 0.
            var theoreticStartAddress = previos?.StartAddress + previos?.Size ?? 0;
            
            // Number, Type and Size are required; ParentBank defaults to 0 and IsMandatory to
            // false.
            return new FlashHeaderBankDefinition()
            {
                Number = xmlData.Get<uint>("@Number"),
                Type = xmlData.Get<BankType>("@Type"),
                StartAddress = xmlData.GetOrDefault("@StartAddress", null, theoreticStartAddress),
                Size = xmlData.Get<uint>("@Size"),
                ParentBank = xmlData.GetOrDefault("@ParentBank", null, 0u),
                IsMandatory = xmlData.GetOrDefault("@IsMandatory", null, false),
            };
        }
    }
}
