/*
 * Wraps DialogBox in static calls that show a message with an optional title. Calls with no button
 * set go to DialogBox.Alert and return nothing. The OKCancel, YesNo and YesNoCancel variants go to
 * DialogBox.Confirm with the matching DialogButtons value and return the result of ToString on its
 * reply. The Error and Warning families do the same but pass a DialogIcon as the first argument,
 * and every form has an overload without a title and one with a title.
 */
using Privito.Common.Notifying;

namespace Privito.Helpers
{
    /// <summary>
    /// Holds no state, so each call is independent and only DialogBox decides how the dialog looks
    /// and blocks.
    /// </summary>
    public static class MsgBox
    {
        /// <summary>
        /// Passes no icon, so whatever DialogBox.Alert uses when given only a message applies.
        /// </summary>
        public static void Show(string message)
        {
            DialogBox.Alert(message);
        }

        public static void Show(string message, string title)
        {
            DialogBox.Alert(message, title);
        }

        /// <summary>
        /// The reply is turned into text with ToString, so callers compare the chosen button as a
        /// string; the possible strings are those of the type DialogBox.Confirm returns.
        /// </summary>
        public static string ShowOKCancel(string message)
        {
            return DialogBox.Confirm(message, DialogButtons.OkCancel).ToString();
        }

        public static string ShowOKCancel(string message, string title)
        {
            return DialogBox.Confirm(message, title, DialogButtons.OkCancel).ToString();
        }

        /// <summary>
        /// Same as ShowOKCancel except for DialogButtons.YesNo, so only the answers that button set
        /// allows can come back.
        /// </summary>
        public static string ShowYesNo(string message)
        {
            return DialogBox.Confirm(message, DialogButtons.YesNo).ToString();
        }

        public static string ShowYesNo(string message, string title)
        {
            return DialogBox.Confirm(message, title, DialogButtons.YesNo).ToString();
        }

        public static string ShowYesNoCancel(string message)
        {
            return DialogBox.Confirm(message, DialogButtons.YesNoCancel).ToString();
        }

        public static string ShowYesNoCancel(string message, string title)
        {
            return DialogBox.Confirm(message, title, DialogButtons.YesNoCancel).ToString();
        }

        /// <summary>
        /// The icon goes before the message, which selects the DialogBox overloads that take a
        /// DialogIcon; the plain Show overloads pass no icon at all.
        /// </summary>
        public static void ShowError(string message)
        {
            DialogBox.Alert(DialogIcon.Error, message);
        }

        public static void ShowError(string message, string title)
        {
            DialogBox.Alert(DialogIcon.Error, message, title);
        }

        /// <summary>
        /// Combines the error icon with OK/Cancel buttons and returns the reply as a string, like
        /// the icon-less ShowOKCancel.
        /// </summary>
        public static string ShowErrorOKCancel(string message)
        {
            return DialogBox.Confirm(DialogIcon.Error, message, DialogButtons.OkCancel).ToString();
        }

        public static string ShowErrorOKCancel(string message, string title)
        {
            return DialogBox.Confirm(DialogIcon.Error, message, title, DialogButtons.OkCancel).ToString();
        }

        public static string ShowErrorYesNo(string message)
        {
            return DialogBox.Confirm(DialogIcon.Error, message, DialogButtons.YesNo).ToString();
        }

        public static string ShowErrorYesNo(string message, string title)
        {
            return DialogBox.Confirm(DialogIcon.Error, message, title, DialogButtons.YesNo).ToString();
        }

        public static string ShowErrorYesNoCancel(string message)
        {
            return DialogBox.Confirm(DialogIcon.Error, message, DialogButtons.YesNoCancel).ToString();
        }

        public static string ShowErrorYesNoCancel(string message, string title)
        {
            return DialogBox.Confirm(DialogIcon.Error, message, title, DialogButtons.YesNoCancel).ToString();
        }

        /// <summary>
        /// Warning forms mirror the Error forms exactly, differing only in passing
        /// DialogIcon.Warning.
        /// </summary>
        public static void ShowWarning(string message)
        {
            DialogBox.Alert(DialogIcon.Warning, message);
        }

        public static void ShowWarning(string message, string title)
        {
            DialogBox.Alert(DialogIcon.Warning, message, title);
        }

        public static string ShowWarningOKCancel(string message)
        {
            return DialogBox.Confirm(DialogIcon.Warning, message, DialogButtons.OkCancel).ToString();
        }

        public static string ShowWarningOKCancel(string message, string title)
        {
            return DialogBox.Confirm(DialogIcon.Warning, message, title, DialogButtons.OkCancel).ToString();
        }

        public static string ShowWarningYesNo(string message)
        {
            return DialogBox.Confirm(DialogIcon.Warning, message, DialogButtons.YesNo).ToString();
        }

        public static string ShowWarningYesNo(string message, string title)
        {
            return DialogBox.Confirm(DialogIcon.Warning, message, title, DialogButtons.YesNo).ToString();
        }

        public static string ShowWarningYesNoCancel(string message)
        {
            return DialogBox.Confirm(DialogIcon.Warning, message, DialogButtons.YesNoCancel).ToString();
        }

        /// <summary>
        /// Title follows the message and precedes the button set, matching the argument order of
        /// every other titled Confirm call here.
        /// </summary>
        public static string ShowWarningYesNoCancel(string message, string title)
        {
            return DialogBox.Confirm(DialogIcon.Warning, message, title, DialogButtons.YesNoCancel).ToString();
        }
    }
}
