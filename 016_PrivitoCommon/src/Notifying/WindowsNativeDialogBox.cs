/*
 * Shows a dialog through the Win32 MessageBox function. Buttons and icon are mapped to its style
 * flags, and its reply code is mapped back to a DialogResult. The async variant runs the same call
 * synchronously.
 */
namespace Privito.Common.Notifying
{
    using System;
    using System.Runtime.InteropServices;

    public class WindowsNativeDialogBox : IDialogBox
    {
        [DllImport("User32.dll", EntryPoint = "MessageBox", CharSet = CharSet.Auto)]
        private static extern int MsgBox(
            IntPtr hWnd,
            string lpText,
            string lpCaption,
            uint uType
        );

        public DialogResult Show(DialogBoxArgs args, out object value)
        {
            // No value is collected, so the out value is always default.
            value = default;

#pragma warning disable IDE0019 // Use pattern matching
            // An owner of any type other than IntPtr is dropped, and the box then opens without an
            // owner window.
            var owner = args.Owner is IntPtr o ? o : IntPtr.Zero;
#pragma warning restore IDE0019 // Use pattern matching
            var title = args.Title ?? MapTitle(args.Icon);
            var options = MapOptions(args.Buttons, args.Icon);
            var reply = MsgBox(owner, args.Message, title, options);

            // The Win32 reply codes IDOK, IDCANCEL, IDYES and IDNO; any other reply becomes None.
            return reply switch
            {
                1 => DialogResult.OK,
                2 => DialogResult.Cancel,
                6 => DialogResult.Yes,
                7 => DialogResult.No,
                _ => DialogResult.None,
            };
        }

        /// <summary>
        /// Completes only after the box is closed, so the calling thread is blocked until then.
        /// </summary>
        public System.Threading.Tasks.Task<(DialogResult, object)> ShowFromContextMenuAsync(DialogBoxArgs args)
        {
            var result = Show(args, out var value);
            return System.Threading.Tasks.Task.FromResult((result, value));
        }

        /// <summary>
        /// Error and Warning fall through to the enum name, so the title reads "Error" or
        /// "Warning".
        /// </summary>
        private string MapTitle(DialogIcon type) => type switch
        {
            DialogIcon.None => string.Empty,
            DialogIcon.Info => "Note",
            DialogIcon.Question => "Confirm",
            _ => type.ToString(),
        };

        private uint MapOptions(DialogButtons buttons, DialogIcon icon)
        {
            // https://msdn.microsoft.com/en-us/library/windows/desktop/ms645505(v=vs.85).aspx
            var flags = buttons switch
            {
                DialogButtons.OK => (uint)0x00000000,
                DialogButtons.OKCancel => (uint)0x00000001,
                DialogButtons.YesNo => (uint)0x00000004,
                DialogButtons.YesNoCancel => (uint)0x00000003,
                _ => (uint)0x00000000,
            };

            // The button and icon flags are ORed together; YesNoCancel with Warning gives 0x03 |
            // 0x30 = 0x33.
            return flags |= icon switch
            {
                DialogIcon.Error => 0x00000010u,
                DialogIcon.Warning => 0x00000030u,
                DialogIcon.Info => 0x00000040u,
                DialogIcon.Question => 0x00000020u,
                _ => 0x00000000u,
            };
        }
    }
}
