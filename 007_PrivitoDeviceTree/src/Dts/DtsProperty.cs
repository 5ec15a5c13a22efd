using Privito.DeviceTree.Dts;

namespace Privito.DeviceTree.Dts
{
    public class DtsProperty : DtsElement
    {
        private DtsValue _dtsValue;

        /// <summary>
        /// Initializes a new instance of the <see cref="DtsProperty"/> class
        /// </summary>
        /// <param name="identifier">The property identifier</param>
        /// <param name="value">The property value</param>
        /// <param name="description">The description specified by tooling comments above this value</param>

        public DtsProperty(DtsPropertyIdentifier identifier, DtsValue value, string description) : base(identifier, description)
        {
            // Value, Kind and RawValue all read through this value.
            _dtsValue = value;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DtsProperty"/> class
        /// </summary>
        /// <param name="identifier">The property identifier</param>
        /// <param name="value">The property value</param>
        public DtsProperty(DtsPropertyIdentifier identifier, DtsValue value) : this(identifier, value, "")
        {
        }

        /// <summary>
        /// The property value
        /// </summary>
        public object Value => _dtsValue.Value;

        /// <summary>
        /// The kind of property
        /// </summary>
        public DtsPropertyKind Kind => _dtsValue.Kind;

        /// <summary>
        /// The raw bytes of the property
        /// </summary>
        public byte[] RawValue => _dtsValue.RawValue;

        /// <summary>
        /// The value as DTS text: strings quoted, byte data in [..], cells in &lt;..&gt;, empty for a
        /// boolean property.
        /// </summary>
        public string GetValue() => DtsParser.ValueMapper[Kind].Invoke(Value);

        /// <summary>
        /// The dts property identifier specifically
        /// </summary>
        public new DtsPropertyIdentifier Identifier => base.Identifier as DtsPropertyIdentifier;
    }
}
