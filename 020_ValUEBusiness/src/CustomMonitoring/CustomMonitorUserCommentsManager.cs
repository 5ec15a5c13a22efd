using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;

namespace ValUE.Business.CustomMonitoring
{
    /// <summary>
    /// The user comments of a run, kept in its log folder (Comments.xml).
    /// </summary>
    public static class CustomMonitorUserCommentsManager
    {
        public const string FileName = "Comments.xml";

        private static readonly XmlSerializer Serializer = new XmlSerializer(typeof(List<CustomMonitorUserComment>));

        public static void SaveComments(string directory, List<CustomMonitorUserComment> comments)
        {
            using (var stream = File.Create(Path.Combine(directory, FileName)))
                Serializer.Serialize(stream, comments);
        }

        /// <summary>
        /// Null when the folder holds no comments.
        /// </summary>
        public static List<CustomMonitorUserComment> LoadComments(string directory)
        {
            var path = Path.Combine(directory, FileName);
            if (!File.Exists(path))
                return null;

            using (var stream = File.OpenRead(path))
                return (List<CustomMonitorUserComment>)Serializer.Deserialize(stream);
        }
    }
}
