using System.IO;

namespace Privito.Leaves
{
    /// <summary>
    /// Reads leaf-XML files from the file system.
    /// </summary>
    public class XmlFileProvider : IXmlFileProvider
    {
        public string Load(string path)
        {
            return File.ReadAllText(path);
        }

        public bool Exists(string path)
        {
            return File.Exists(path);
        }
    }
}
