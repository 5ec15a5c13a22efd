/*
 * Enums that describe a dialog: its kind, buttons and icon, and the answer it returns. Ok and
 * OkCancel share their values with OK and OKCancel, so comparisons treat each pair as one member.
 */
namespace Privito.Common.Notifying
{
    public enum DialogResult
    {
        None,
        OK,
        Cancel,
        Yes,
        No,
        Ok = OK,
    }

    public enum DialogButtons
    {
        None,
        OK,
        OKCancel,
        YesNo,
        YesNoCancel,
        /// <summary>OK, Not OK (answers No) and Cancel.</summary>
        OkNotOkCancel,
        OkCancel = OKCancel,
    }

    public enum DialogIcon
    {
        None,
        Info,
        Question,
        Warning,
        Error,
    }

    public enum DialogType
    {
        Alert,
        Confirm,
        Prompt,
        PromptPassword,
        SaveFile,
        OpenFile,
        OpenFolder,
        Chart,
    }
}
