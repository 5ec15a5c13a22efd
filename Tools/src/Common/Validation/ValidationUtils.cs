using System;
using System.IO;

namespace Tools.Common.Validation
{
    /// <summary>
    /// Path checks that throw ArgumentException with a message fit to show the user. They check
    /// the form of the path only, not that it exists.
    /// </summary>
    public static class ValidationUtils
    {
        public static void ValidateFilePath(string path, bool allowEmpty)
        {
            if (ValidatePath(path, allowEmpty, "File"))
            {
                var name = Path.GetFileName(path);
                if (name.Length == 0 || name.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0)
                {
                    throw new ArgumentException($"File path \"{path}\" has no valid file name.");
                }
            }
        }

        public static void ValidateDirectoryPath(string path, bool allowEmpty)
        {
            ValidatePath(path, allowEmpty, "Directory");
        }

        /// <summary>
        /// Returns false for an allowed empty path, true for a path that passed.
        /// </summary>
        private static bool ValidatePath(string path, bool allowEmpty, string kind)
        {
            if (string.IsNullOrWhiteSpace(path))
            {
                if (allowEmpty)
                {
                    return false;
                }

                throw new ArgumentException($"{kind} path must not be empty.");
            }

            if (path.IndexOfAny(Path.GetInvalidPathChars()) >= 0)
            {
                throw new ArgumentException($"{kind} path \"{path}\" contains invalid characters.");
            }

            if (!Path.IsPathRooted(path))
            {
                throw new ArgumentException($"{kind} path \"{path}\" must be absolute.");
            }

            return true;
        }
    }
}
