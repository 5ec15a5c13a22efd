/*
 * Attribute carrying an option's XML name, parser, default text, scope flags and help; ConfigFrame
 * reads it by reflection to build MetaMap.
 */
using System;

namespace TordeNo.Config
{
    /// <summary>
    /// Holds metadata related to single option item
    /// </summary>
    public class OptionItemMetadataAttribute : Attribute
    {
        public string Name { get; }
        public OptionItemParser Parser { get; }
        public string Default { get; }
        public OptionItemScope ScopeFlags { get; }
        public string Help { get; }

        /// <summary>
        /// Scope defaults to both CLI and FILE. Create throws ArgumentException for an unsupported
        /// parser type when the attribute is instantiated.
        /// </summary>
        public OptionItemMetadataAttribute(string name, ParserType parserType, string defaultValue = null,
            OptionItemScope scope = OptionItemScope.CLI | OptionItemScope.FILE, string help = null)
        {
            this.Name = name;
            this.Parser = OptionItemParser.Create(parserType);
            this.Default = defaultValue;
            this.ScopeFlags = scope;
            this.Help = help;
        }
    }
}
