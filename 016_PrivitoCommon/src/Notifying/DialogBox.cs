/*
 * Gives the program one static entry point for dialogs. Every helper packs its inputs into a
 * DialogBoxArgs with the matching DialogType and sends it through Show or
 * ShowFromContextMenuAsync, which hand it to the IDialogBox set by Configure. Configure must run
 * first, since both entry points call Validate and throw until an implementation is set. Any
 * result other than DialogResult.OK becomes null, default or false; on OK the out value is turned
 * into a string, a path array or a T.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Privito.Common.Notifying
{
    public static class DialogBox
    {
        /// <summary>
        /// Written only by Configure and read by both Show paths; it stays null until Configure
        /// runs.
        /// </summary>
        private static IDialogBox _dialog;

        #region Game
        #region Alert
        public static void Alert(string message)
        {
            Alert(DialogIcon.None, message);
        }

        public static void Alert(string message, string title)
        {
            Alert(DialogIcon.None, message, title);
        }

        public static void AlertError(string message)
        {
            Alert(DialogIcon.Error, message);
        }

        public static void AlertError(string message, string title)
        {
            Alert(DialogIcon.Error, message, title);
        }

        public static void AlertWarning(string message)
        {
            Alert(DialogIcon.Warning, message);
        }

        public static void AlertWarning(string message, string title)
        {
            Alert(DialogIcon.Warning, message, title);
        }

        public static void AlertInfo(string message)
        {
            Alert(DialogIcon.Info, message);
        }

        public static void AlertInfo(string message, string title)
        {
            Alert(DialogIcon.Info, message, title);
        }

        public static void Alert(DialogIcon icon, string message)
        {
            Alert(icon, message, null);
        }

        /// <summary>
        /// Alerts throw away both the result and the out value, so callers cannot tell how the
        /// dialog was closed; Buttons is left at its default value.
        /// </summary>
        public static void Alert(DialogIcon icon, string message, string title)
        {
            var args = new DialogBoxArgs
            {
                Type = DialogType.Alert,
                Icon = icon,
                Message = message,
                Title = title
            };
            Show(args, out _);
        }
        #endregion Alert

        #region Chart
        public static void ShowChart(double[] xData, double[] yData)
        {
            // Uses "Chart" as the title when none is given.
            ShowChart(xData, yData, "Chart");
        }

        public static void ShowChart(double[] xData, double[] yData, string title)
        {
            var args = new DialogBoxArgs
            {
                Type = DialogType.Chart,
                Title = title,
                ChartXData = xData,
                ChartYData = yData
            };
            Show(args, out _);
        }
        #endregion Chart
        #endregion Game

        #region Programmer
        #region Confirm
        public static DialogResult Confirm(string message)
        {
            // The shortest form asks a Yes/No question with the Question icon.
            return Confirm(message, DialogButtons.YesNo);
        }

        public static DialogResult Confirm(string message, DialogButtons buttons)
        {
            return Confirm(DialogIcon.Question, message, buttons);
        }

        public static DialogResult Confirm(string message, string title, DialogButtons buttons)
        {
            return Confirm(DialogIcon.Question, message, title, buttons);
        }

        public static DialogResult Confirm(DialogIcon icon, string message, DialogButtons buttons)
        {
            return Confirm(icon, message, null, buttons);
        }

        public static DialogResult ConfirmWarning(string message)
        {
            return ConfirmWarning(message, DialogButtons.YesNo);
        }

        public static DialogResult ConfirmWarning(string message, DialogButtons buttons)
        {
            return Confirm(DialogIcon.Warning, message, buttons);
        }

        /// <summary>
        /// Every Confirm and ConfirmWarning overload ends here and returns the implementation's
        /// result unchanged, for example DialogResult.Cancel under YesNoCancel.
        /// </summary>
        public static DialogResult Confirm(DialogIcon icon, string message, string title, DialogButtons buttons)
        {
            var args = new DialogBoxArgs
            {
                Type = DialogType.Confirm,
                Title = title,
                Icon = icon,
                Message = message,
                Buttons = buttons
            };
            return Show(args, out _);
        }
        #endregion Confirm
        #endregion Programmer

        /// <summary>
        /// Replaces the implementation for every later call from anywhere in the process; passing
        /// null makes later calls throw through Validate.
        /// </summary>
        public static void Configure(IDialogBox dialog)
        {
            _dialog = dialog;
        }

        /// <summary>
        /// Every synchronous helper ends here; value is whatever the implementation writes to its
        /// out parameter.
        /// </summary>
        public static DialogResult Show(DialogBoxArgs args, out object value)
        {
            Validate();

            var result = _dialog.Show(args, out value);
            return result;
        }

        /// <summary>
        /// Validate throws before anything is awaited, but because the method is async, the
        /// exception surfaces when the returned task is awaited.
        /// </summary>
        public static async Task<(DialogResult, object)> ShowFromContextMenuAsync(DialogBoxArgs args)
        {
            Validate();

            return await _dialog.ShowFromContextMenuAsync(args);
        }

        private static void Validate()
        {
            if (_dialog == null)
            {
                throw new InvalidOperationException($"{nameof(DialogBox)} is not configured.");
            }
        }

        #region Prompt
        /// <summary>
        /// A cancelled prompt and an OK with a null value both return null, so callers cannot tell
        /// the two apart.
        /// </summary>
        public static string Prompt(string message, string title, string @default)
        {
            var args = new DialogBoxArgs
            {
                Type = DialogType.Prompt,
                Title = title,
                Message = message,
                DefaultValue = @default
            };

            var result = Show(args, out var value);
            if (result != DialogResult.OK)
            {
                return null;
            }

            return value?.ToString();
        }

        public static string Prompt(string message, IEnumerable<object> options)
        {
            return Prompt(message, null, options);
        }

        /// <summary>
        /// The options are copied with ToArray, so passing null throws ArgumentNullException before
        /// any dialog opens.
        /// </summary>
        public static string Prompt(string message, string title, IEnumerable<object> options)
        {
            var args = new DialogBoxArgs
            {
                Type = DialogType.Prompt,
                Title = title,
                Message = message,
                Options = options.ToArray()
            };
            var result = Show(args, out var value);
            if (result != DialogResult.OK)
            {
                return null;
            }

            return value?.ToString();
        }

        /// <summary>
        /// No options are passed here, so the answer is typed in. A string answer goes through
        /// Converter.Convert for T; any other value is cast straight to T, which throws
        /// InvalidCastException if the types do not match.
        /// </summary>
        public static bool Prompt<T>(string message, out T value)
        {
            var args = new DialogBoxArgs
            {
                Type = DialogType.Prompt,
                Message = message
            };

            var result = Show(args, out var nameObject);
            if (result != DialogResult.OK)
            {
                value = default;
                return false;
            }

            switch (nameObject)
            {
                case string name:
                    value = (T)Converter.Convert(name, typeof(T));
                    return true;
                default:
                    value = (T)nameObject;
                    return true;
            }
        }

        /// <summary>
        /// Calls the four-parameter Prompt&lt;T&gt; with no title or options and treats a non-null
        /// result as success, which is why T must be a reference type.
        /// </summary>
        public static bool Prompt<T>(string message, Func<T, string> validator, out T result) where T : class
        {
            result = Prompt(message, null, null, validator);
            return result != null;
        }

        public static bool Prompt<T>(string message, string title, Func<T, string> validator, out T result) where T : class
        {
            result = Prompt(message, title, null, validator);
            return result != null;
        }

        /// <summary>
        /// For an enum, every member becomes an option; for example, an enum with three members
        /// gives three choices. For any other type the option list is empty.
        /// </summary>
        public static T Prompt<T>(string message)
        {
            return Prompt<T>(message, typeof(T).IsEnum ? (T[])Enum.GetValues(typeof(T)) : Array.Empty<T>());
        }

        public static T Prompt<T>(string message, IEnumerable<T> options)
        {
            var args = new DialogBoxArgs
            {
                Type = DialogType.Prompt,
                Message = message,
                Options = options.Select(x => (object)x).ToArray()
            };
            var result = Show(args, out var value);
            if (result != DialogResult.OK)
            {
                return default;
            }

            // The answer may come back as text to be converted, or as one of the option objects,
            // which is cast directly.
            switch (value)
            {
                case string name:
                    return (T)Converter.Convert(name, typeof(T));
                default:
                    return (T)value;
            }
        }

        /// <summary>
        /// Null options become an empty array. The typed validator is wrapped so the dialog can
        /// call it with an object, which is cast to T first. Unlike the other generic prompts, the
        /// answer is only cast and never converted from a string.
        /// </summary>
        public static T Prompt<T>(string message, string title = null, IEnumerable<T> options = null, Func<T, string> validator = null)
        {
            var args = new DialogBoxArgs
            {
                Type = DialogType.Prompt,
                Title = title,
                Message = message,
                Options = (options ?? Array.Empty<T>()).Select(x => (object)x).ToArray(),
                Validator = validator != null ? v => validator((T)v) : (Func<object, string>)null
            };
            var result = Show(args, out var value);
            if (result != DialogResult.OK)
            {
                return default;
            }

            return (T)value;
        }
        #endregion Prompt

        #region Password
        /// <summary>
        /// Returns true only when the password prompt gave a non-null string.
        /// </summary>
        public static bool PromptPassword(string message, out string result)
        {
            result = PromptPassword(message);
            return result != null;
        }

        public static bool PromptPassword(string message, string title, out string result)
        {
            result = PromptPassword(message, title);
            return result != null;
        }

        public static string PromptPassword(string message)
        {
            return PromptPassword(message, null);
        }

        public static string PromptPassword(string message, string title)
        {
            var args = new DialogBoxArgs
            {
                Type = DialogType.PromptPassword,
                Title = title,
                Message = message
            };

            // A non-OK result gives null, and on OK the value is turned into a string.
            var result = Show(args, out var @object);
            if (result != DialogResult.OK)
            {
                return null;
            }

            return @object?.ToString();
        }
        #endregion Password

        #region SaveFile
        public static string ShowSaveFileDialog(string filter)
        {
            return ShowSaveFileDialog(filter, string.Empty);
        }

        public static string ShowSaveFileDialog(string filter, string filename)
        {
            return ShowSaveFileDialog(string.Empty, filter, filename);
        }

        public static string ShowSaveFileDialog(string title, string filter, string filename)
        {
            // The shorter overloads pass string.Empty rather than null for title and file name;
            // DefaultValue carries the proposed file name.
            var args = new DialogBoxArgs
            {
                Type = DialogType.SaveFile,
                Title = title,
                Filter = filter,
                DefaultValue = filename
            };
            var result = Show(args, out var value);
            if (result != DialogResult.OK)
            {
                return null;
            }

            return value?.ToString();
        }
        #endregion SaveFile

        #region LoadFile
        public static string ShowLoadFileDialog(string filter)
        {
            return ShowLoadFileDialog(filter, string.Empty);
        }

        public static string ShowLoadFileDialog(string filter, string filename)
        {
            return ShowLoadFileDialog(string.Empty, filter, filename);
        }

        public static string ShowLoadFileDialog(string title, string filter, string filename)
        {
            // Reuses the multi-file path with multiselect off and takes the first path. This gives
            // null on cancel, on a value that is not a string array, or on an empty array.
            var loadResult = InvokeLoadFileDialog(title, filter, filename, false);
            return loadResult?.FirstOrDefault();
        }

        public static string[] ShowLoadMultipleFilesDialog(string filter)
        {
            return ShowLoadMultipleFilesDialog(filter, string.Empty);
        }

        public static string[] ShowLoadMultipleFilesDialog(string filter, string filename)
        {
            return ShowLoadMultipleFilesDialog(string.Empty, filter, filename);
        }

        public static string[] ShowLoadMultipleFilesDialog(string title, string filter, string filename)
        {
            return InvokeLoadFileDialog(title, filter, filename, true);
        }

        private static string[] InvokeLoadFileDialog(string title, string filter, string filename, bool withMultiselect)
        {
            // The multiselect flag travels as the only element of Options, so implementations read
            // it from Options[0].
            var args = new DialogBoxArgs
            {
                Type = DialogType.OpenFile,
                Title = title,
                Filter = filter,
                DefaultValue = filename,
                Options = new object[] { withMultiselect }
            };

            var result = Show(args, out var value);
            if (result != DialogResult.OK)
            {
                return null;
            }

            // The as cast gives null if the implementation returns anything but a string array,
            // including a single string.
            return value as string[];
        }

        public static string ShowOpenFolderDialog()
        {
            return ShowOpenFolderDialog(null);
        }

        public static string ShowOpenFolderDialog(string @default)
        {
            // Folder selection sets only the starting folder; Title and Filter stay null.
            var args = new DialogBoxArgs
            {
                Type = DialogType.OpenFolder,
                DefaultValue = @default
            };

            var result = Show(args, out var value);
            if (result != DialogResult.OK)
            {
                return null;
            }

            return value as string;
        }
        #endregion LoadFile

        #region Programmer
        #region MBG Generator
        /// <summary>
        /// Builds the same OpenFile args as InvokeLoadFileDialog with multiselect on and an empty
        /// title, but sends them through the async path.
        /// </summary>
        public static async Task<string[]> ShowProgrammerLoadMultipleFilesDialogAsync(string filter, string filename)
        {
            const bool withMultiselect = true;
            var args = new DialogBoxArgs
            {
                Type = DialogType.OpenFile,
                Title = string.Empty,
                Filter = filter,
                DefaultValue = filename,
                Options = new object[] { withMultiselect }
            };
            var (result, value) = await ShowFromContextMenuAsync(args);
            return result == DialogResult.OK ? value as string[] : null;
        }

        /// <summary>
        /// Builds the same SaveFile args as ShowSaveFileDialog, sends them through the async path,
        /// and returns null unless the result is OK and the value is a string.
        /// </summary>
        public static async Task<string> ShowMbgGeneratorSaveFileDialogAsync(string filter, string filename)
        {
            var args = new DialogBoxArgs
            {
                Type = DialogType.SaveFile,
                Title = string.Empty,
                Filter = filter,
                DefaultValue = filename
            };
            var (result, value) = await ShowFromContextMenuAsync(args);
            return result == DialogResult.OK ? value as string : null;
        }
        #endregion MBG Generator
        #endregion Programmer
    }
}
