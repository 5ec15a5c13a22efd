namespace ValUE.Common.Utilities
{
    /// <summary>
    /// A value with the text that describes it, for pick lists.
    /// </summary>
    public class ValueDescription
    {
        public ValueDescription(object value, string description)
        {
            Value = value;
            Description = description;
        }

        public object Value { get; }

        public string Description { get; }

        public override string ToString() => Description;
    }
}
