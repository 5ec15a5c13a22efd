namespace Privito.DeviceTree.Dts
{
    public abstract class DtsElementIdentifier
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DtsElementIdentifier"/> class
        /// </summary>
        /// <param name="name">The name of the DTS element</param>
        /// <param name="label">The label of the DTS element</param>
        public DtsElementIdentifier(string name, string label)
        {
            Name = name;
            Label = label;
        }

        /// <summary>
        /// Gets the name of the DTS element
        /// </summary>
        public string Name { get; }

        /// <summary>
        /// Gets the label of the DTS element
        /// </summary>
        public string Label { get; private set; }

        /// <summary>
        /// Gets the fully-qualified name of the DTS element
        /// </summary>
        public virtual string FullName => (!string.IsNullOrEmpty(Label) ? Label + ":" : "") + Name;
    }
}
