/*
 * Gathers UI services behind one interface: resolving views and assets, showing dialogs, setting
 * the clipboard, playing result sounds, and running actions on the UI thread, either directly or
 * as awaitable tasks with an optional priority.
 */
using System;
using System.Threading.Tasks;

namespace ValUE.ViewModels
{
    public interface IGuiFramework
    {
        object ResolveView(object data);
        string ResolveAsset(string path);
        Task<string> ShowFolderBrowserDialogAsync(string startFolder);
        bool? ShowDialog<TViewModel>(TViewModel vm);

        void SetClipboardData(string data);
        void InvokeUI(Action action);
        Task InvokeUIAsync(Action action);
        Task InvokeUIAsync(int priority, Action action);

        void PlaySuccessSound();
        void PlayFailureSound();
    }
}
