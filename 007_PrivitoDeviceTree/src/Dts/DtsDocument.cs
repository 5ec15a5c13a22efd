namespace Privito.DeviceTree.Dts
{
    /// <summary>
    /// Represents a DTS file
    /// </summary>
    public class DtsDocument
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DtsDocument"/> class
        /// </summary>
        public DtsDocument() : this(new DtsNode("/")) { }

        /// <summary>
        /// Initializes a new instance of the <see cref="DtsDocument"/> class
        /// </summary>
        /// <param name="content">Contents of the document</param>
        public DtsDocument(object content)
        {
            // Content that is not a DtsNode leaves Root null instead of throwing.
            Root = content as DtsNode;
        }

        /// <summary>
        /// Gets the contents of the document
        /// </summary>
        public DtsNode Root { get; }

        /// <summary>
        /// Gets an empty instance of the document
        /// </summary>
        public static DtsDocument Empty { get => new DtsDocument(new DtsNode("/", new DtsElement[0])); }
    }
}
