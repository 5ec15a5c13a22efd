/*
 * Compares two XML leaf databases and writes the differences as a report whose format follows the
 * output file's extension. The three paths come from settings and are all checked in the
 * constructor, so a missing one fails before any work starts. Execute loads both databases and
 * rejects a pair whose first families differ. It then computes a LeafDatabaseDiff and exports it
 * as HTML, as text, or as two split text files plus a patch.
 */
using Privito.Leaves;
using System;
using System.IO;
using System.Linq;

namespace CydaLio
{
    public class XmlDiffFeature : Feature
    {
        /// <summary>
        /// Set once from settings in the constructor and never changed afterward.
        /// </summary>
        private string OriginalFilePath { get; }
        private string ChangedFilePath { get; }
        private string OutputFilePath { get; }

        public XmlDiffFeature(CydaLioApp app, FeatureParameters parameters)
            : base(app, parameters)
        {
            OriginalFilePath = CydaLioSettings.Current.Original;
            ChangedFilePath = CydaLioSettings.Current.Changed;
            OutputFilePath = CydaLioSettings.Current.Output;

            EnsureArguments();
        }

        private void EnsureArguments()
        {
            // Messages are collected so that one exception lists every missing parameter, one per
            // line.
            string error = string.Empty;
            if (string.IsNullOrEmpty(OriginalFilePath))
            {
                error += "Parameter --original must be set\r\n";
            }

            if (string.IsNullOrEmpty(ChangedFilePath))
            {
                error += "Parameter --changed must be set\r\n";
            }

            if (string.IsNullOrEmpty(OutputFilePath))
            {
                error += "Parameter --output must be set\r\n";
            }

            if (!string.IsNullOrEmpty(error))
            {
                throw new ArgumentException(error);
            }
        }

        /// <summary>
        /// Rejects the database on load failure, then on fatals, then on errors. Because of that
        /// order, when both fatals and errors exist, only the fatal messages are reported.
        /// </summary>
        private LeafDatabase LoadDatabase(string path)
        {
            var xmlDatabase = XmlDatabase.Load(path);

            if (!xmlDatabase.IsLoaded)
            {
                // Rethrows the exception that XmlDatabase stored while loading.
                throw xmlDatabase.LoadingError;
            }

            if (xmlDatabase.Fatals.Any())
            {
                throw new Exception(string.Join(Environment.NewLine, xmlDatabase.Fatals.Select(e => e.Message)));
            }

            if (xmlDatabase.Errors.Any())
            {
                throw new Exception(string.Join(Environment.NewLine, xmlDatabase.Errors.Select(e => e.Message)));
            }

            return new LeafDatabase(xmlDatabase);
        }

        public override void Execute()
        {
            Console.WriteLine("Comparing XML databases:");
            Console.WriteLine("  Original:\t" + OriginalFilePath);
            Console.WriteLine("  Changed:\t" + ChangedFilePath + Environment.NewLine);
            Console.WriteLine("Supported formats:");
            Console.WriteLine("  *.html - report in *.html format");
            Console.WriteLine("  *.txt -  report in *.txt format");
            Console.WriteLine("  *.diff - report in *.diff format");

            var error = string.Empty;

            var databaseOriginal = LoadDatabase(OriginalFilePath);
            var databaseChanged = LoadDatabase(ChangedFilePath);

            // Only the first family of each database is compared; two databases with no families
            // both give null and so pass.
            if (databaseOriginal.Families.FirstOrDefault() != databaseChanged.Families.FirstOrDefault())
            {
                error = "Comparing XML files of different families is not supported.";
                throw new Exception(error);
            }

            var changes = LeafDatabaseDiff.GetDiff(databaseOriginal, databaseChanged);

            // Lower-casing accepts ".HTML" and similar. A path with no extension gives an empty
            // string and falls to the default branch.
            var saveExtension = Path.GetExtension(OutputFilePath).ToLower();

            switch (saveExtension)
            {
                case ".html":
                    changes.ExportToHtml(OutputFilePath, out error);
                    break;
                case ".txt":
                    changes.ExportToTxt(OutputFilePath, out error);
                    break;
                case ".diff":
                    ExportToDiff(changes, OutputFilePath, out error);
                    break;
                default:
                    error =
                        "Unsupported format \"" + saveExtension + "\". Supports only: .html; .txt";
                    break;
            }

            // Both exporter errors and an unsupported extension end here as an exception, so the
            // success line is printed only when the export reported nothing.
            if (!string.IsNullOrEmpty(error))
            {
                throw new Exception(error);
            }

            Console.WriteLine(CommandName + " Success. The report was saved to:" + Environment.NewLine + "\t" + OutputFilePath);
        }

        /// <summary>
        /// For "out/report.diff" this writes "out/report_Orig.txt", "out/report_Changed.txt" and
        /// the patch text in "out/report.diff". The error is always left empty, and file-write
        /// failures propagate as exceptions.
        /// </summary>
        public void ExportToDiff(LeafDatabaseDiff diff, string filePath, out string error)
        {
            error = string.Empty;

            var outputDir = Path.GetDirectoryName(filePath);
            var origOut = Path.Combine(outputDir, Path.GetFileNameWithoutExtension(filePath) + "_Orig.txt");
            var changedOut = Path.Combine(outputDir, Path.GetFileNameWithoutExtension(filePath) + "_Changed.txt");

            // The same diff is serialized twice, once per side, so the two text files line up for
            // the patch below.
            var orig = new TxtSplitFilesLeafDatabaseDiffSerializer(diff, SerializationMode.Original).Serialize();
            File.WriteAllText(origOut, orig);
            var changed = new TxtSplitFilesLeafDatabaseDiffSerializer(diff, SerializationMode.Changed).Serialize();
            File.WriteAllText(changedOut, changed);

            var dmp = new DiffMatchPatch.diff_match_patch();
            // The patch is built from the original text to the changed text, then turned into
            // diff_match_patch's text format.
            var patch = dmp.patch_toText(dmp.patch_make(orig, changed));
            File.WriteAllText(filePath, patch);
        }
    }
}
