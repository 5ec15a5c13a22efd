/*
 * Writes an ImageIhexStorage out as Intel HEX text. The file overload resolves the full path,
 * creates the folder when it is missing and opens a writer; the TextWriter overload emits one
 * serialized record per line.
 */
using System.IO;

namespace Privito.Common.Ihex
{
    public class IhexWriter
    {
        public void WriteIhexFile(ImageIhexStorage ihexFile, string filename)
        {
            string fullFilename = Path.GetFullPath(filename);

            //Create path if needed
            var path = Path.GetDirectoryName(fullFilename);
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }

            using (var writer = new StreamWriter(fullFilename))
            {
                WriteIhexFile(ihexFile, writer);
            }
        }

        public void WriteIhexFile(ImageIhexStorage ihexFile, TextWriter writer)
        {
            // The records come from the storage's CreateRecords, called with 16; this method only
            // serializes them in order.
            var records = ihexFile.CreateRecords(16);
            foreach (IhexRecord record in records)
            {
                writer.WriteLine(record.Serialize());
            }
            writer.Flush();
        }
    }
}
