using System;
using System.Text.RegularExpressions;

namespace Privito.DeviceTree.Dts
{
    public class DtsNodeIdentifier : DtsElementIdentifier
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DtsNodeIdentifier"/> class
        /// </summary>
        /// <param name="name">The name of the node identifier</param>
        /// <param name="label">The label of the node identifier</param>
        /// <param name="unitAddress">the node identifiers unit address</param>
        /// <param name="isReference">Determines whether or not the node is a reference</param>
        public DtsNodeIdentifier(string name, string label, string unitAddress, bool isReference) : base(name, label)
        {
            UnitAddress = unitAddress;
            IsReference = isReference;
        }

        /// <summary>
        /// Gets the unit address of the node identifier
        /// </summary>
        public string UnitAddress { get; }

        /// <summary>
        /// Determines whether or not the node is a reference
        /// </summary>
        public bool IsReference { get; }

        /// <summary>
        /// Gets the fully-qualified name of the DTS element
        /// </summary>
        public override string FullName
        {
            get
            {
                if (IsReference)
                {
                    // A reference prints as "&name" without label or unit address.
                    return "&" + Name;
                }
                // The unit address is appended after any label prefix, so "lbl:uart@1000"
                // round-trips.
                string retVal = !string.IsNullOrEmpty(UnitAddress) ? "@" + UnitAddress : "";
                return base.FullName + retVal;
            }
        }

        /// <summary>
        /// Parses the input string into a DtsNodeIdentifier
        /// </summary>
        /// <param name="input">The input string</param>
        /// <returns>The <see cref="DtsNodeIdentifier"/> object</returns>
        /// <exception cref="Exception">
        /// When not finding a match
        /// </exception>
        public static DtsNodeIdentifier Parse(string input)
        {
            string name = input;
            string label = "";
            string unitAddress = "";
            bool reference = false;
            Regex regEx = new Regex(@"^((?<label>[a-zA-Z_][a-zA-Z0-9_]*):)?(?<nodeName>[a-zA-Z_][a-zA-Z0-9,._+-]*)(@(?<unitAddress>[a-zA-Z0-9,._+-]+))?$");
            // A reference is not checked against the pattern; everything after the ampersand is
            // kept as the name.
            if (name.StartsWith("&"))
            {
                reference = true;
                name = name.Substring(1);
            }
            else
            {
                Match match = regEx.Match(name);
                if (match != null && match.Success)
                {
                    label = match.Groups["label"].Value;
                    name = match.Groups["nodeName"].Value;
                    unitAddress = match.Groups["unitAddress"].Value;
                }
                else if (input != "/")
                    throw new Exception("Unexpected Node name identifier: " + input + ".");
            }
            return new DtsNodeIdentifier(name, label, unitAddress, reference);
        }

        /// <summary>
        /// Implicitly convert a string representation of a node identifer to the node identifier class representation
        /// </summary>
        /// <param name="input">The input string</param>
        /// <returns>The DTS Node Identifier class object</returns>
        public static implicit operator DtsNodeIdentifier(string input) => Parse(input);
    }
}
