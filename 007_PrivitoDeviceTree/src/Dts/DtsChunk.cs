namespace Privito.DeviceTree.Dts
{
    /// <summary>
    /// Represents a DTS chunk
    /// </summary>
    public class DtsChunk
    {
        /// <summary>
        /// Creates a new instance
        /// </summary>
        /// <param name="content">Contents of the document</param>
        public DtsChunk(object content)
        {
            // Content that is not a DtsNode leaves Root null.
            Root = content as DtsNode;
        }

        public DtsNode Root { get; }
    }
}
