namespace Privito.DeviceTree.Dts
{
    /// <summary>
    /// Provides a class by which parts of the DTS document can be initialized and accessed externally
    /// </summary>
    public abstract class DtsElement
    {
        /// <summary>
        /// Gets the full name of the DTS element
        /// </summary>
        public string Name { get => Identifier.FullName; }

        /// <summary>
        /// Gets the description specified by tooling comments above this value
        /// </summary>
        public string Description { get; }

        /// <summary>
        /// Gets the protected DTS element identifier
        /// </summary>
        protected DtsElementIdentifier Identifier { get; }

        /// <summary>
        /// Initializes a new instance of the <see cref="DtsElement"/> class
        /// </summary>
        /// <param name="identifier">The protected DTS element identifier</param>
        public DtsElement(DtsElementIdentifier identifier)
            : this(identifier, "")
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DtsElement"/> class
        /// </summary>
        /// <param name="identifier">The protected DTS element identifier</param>
        /// <param name="description">The description specified by tooling comments above this value</param>
        public DtsElement(DtsElementIdentifier identifier, string description)
        {
            // Description defaults to an empty string rather than null.
            Identifier = identifier;
            Description = description;
        }
    }
}
