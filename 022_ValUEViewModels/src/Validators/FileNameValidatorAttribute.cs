/*
 * Rejects file names that contain characters the platform forbids in file names.
 */
using System.IO;
using Privito.Common.Validation;

namespace ValUE.ViewModels.Validators
{
    public class FileNameValidatorAttribute : ValidatorAttribute
    {
        public FileNameValidatorAttribute() {
            ErrorMessage = "File name contains invalid symbols";
        }

        public override string Validate(object value) {
            var result = value as string;

            // Null, non-string and empty values all pass and return null.
            if (string.IsNullOrEmpty(result)) {
                return null;
            } 

            // GetInvalidFileNameChars includes the directory separator, so a value such as "a/b"
            // is rejected as a file name.
            if (result.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0) {
                return ErrorMessage;
            }

            return null;
        }
    }
}
