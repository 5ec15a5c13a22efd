using System;
using System.Text.RegularExpressions;

namespace Privito.DeviceTree.Dts
{
    /// <summary>
    /// The class containing property identifier information
    /// </summary>
    public class DtsPropertyIdentifier : DtsElementIdentifier
    {
        /// <summary>
        /// Initializes a new instance
        /// </summary>
        /// <param name="name">The name of the property</param>
        /// <param name="label">The label of the property</param>
        public DtsPropertyIdentifier(string name, string label) : base(name, label)
        {
        }

        /// <summary>
        /// Parses the input string into a DtsPropertyIdentifier
        /// </summary>
        /// <param name="input">The input string</param>
        /// <returns>The <see cref="DtsPropertyIdentifier"/> object</returns>
        /// <exception cref="Exception">
        /// When not finding a match
        /// </exception>
        public static DtsPropertyIdentifier Parse(string input)
        {
            string name = input;
            string label = "";
            // https://www.devicetree.org/specifications/ (Version 0.3-rc1 page 10)
            Regex regEx = new Regex(@"^((?<label>[a-zA-Z_][a-zA-Z0-9_]*):)?(?<propertyName>[a-zA-Z0-9,._+?#-]*)$");
            Match match = regEx.Match(name);
            if (match != null && match.Success)
            {
                name = match.Groups["propertyName"].Value;
                label = match.Groups["label"].Value;
            }
            else
                throw new Exception("Unexpected Property name: " + input + ".");
            return new DtsPropertyIdentifier(name, label);
        }

        /// <summary>
        /// Implicitly convert a string representation of a property identifier to the property identifier class representation
        /// </summary>
        /// <param name="input">The input string</param>
        /// <returns>The DTS Property Identifier class object</returns>
        public static implicit operator DtsPropertyIdentifier(string input) => Parse(input);
    }
}
