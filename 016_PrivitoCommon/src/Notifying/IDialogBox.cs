using System.Threading.Tasks;

namespace Privito.Common.Notifying
{
    /// <summary>
    /// Dialog back end that DialogBox forwards to once configured.
    /// </summary>
    public interface IDialogBox
    {
        DialogResult Show(DialogBoxArgs args, out object value);
        Task<(DialogResult, object)> ShowFromContextMenuAsync(DialogBoxArgs args);
    }
}
