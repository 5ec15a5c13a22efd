/*
 * Static gateway to the UI layer: it forwards view lookup, asset paths, dialogs, clipboard,
 * UI-thread dispatch and sounds to one IGuiFramework instance. Configure must be called first;
 * every other member dereferences that instance and throws NullReferenceException before it is
 * set.
 */
using System;
using System.Threading.Tasks;

namespace ValUE.ViewModels
{
    public static class GuiFramework
    {
        private static IGuiFramework _framework;

        public static void Configure(IGuiFramework framework)
        {
            // A later call replaces the instance used by all members.
            _framework = framework;
        }

        public static object ResolveView(object data)
        {
            return _framework.ResolveView(data);
        }

        public static string ResolveAsset(string path)
        {
            return _framework.ResolveAsset(path);
        }

        public static string ResolveImage(string path)
        {
            // Images live under an Images folder: a path of "chip.png" resolves as
            // "Images/chip.png"; a rooted path replaces the prefix, as Path.Combine does.
            return _framework.ResolveAsset(System.IO.Path.Combine("Images/", path));
        }

        public static Task<string> ShowFolderBrowserDialogAsync(string startFolder)
        {
            return _framework.ShowFolderBrowserDialogAsync(startFolder);
        }

        public static bool? ShowDialog<TViewModel>(TViewModel vm)
        {
            return _framework.ShowDialog(vm);
        }

        public static void SetClipboardData(string data)
        {
            // Clipboard failures are logged to the default log and not rethrown.
            try
            {
                _framework.SetClipboardData(data);
            }
            catch (Exception ex)
            {
                Logs.Default.Error("Failed to set clipboard data.", ex);
            }
        }

        public static void InvokeUI(Action action)
        {
            _framework.InvokeUI(action);
        }

        public static Task InvokeUIAsync(Action action)
        {
            return _framework.InvokeUIAsync(action);
        }

        public static Task InvokeUIAsync(int priority, Action action)
        {
            return _framework.InvokeUIAsync(priority, action);
        }

        public static void PlaySuccessSound()
        {
            _framework.PlaySuccessSound();
        }

        public static void PlayFailureSound()
        {
            _framework.PlayFailureSound();
        }

        public class DispatcherPriorities
        {
            /// <summary>
            /// Priority value handed to InvokeUIAsync(int, Action).
            /// </summary>
            public const int ContextIdle = 3;
        }
    }
}
