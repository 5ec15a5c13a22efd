/*
 * Thin static wrappers over DialogBox file and folder dialogs, returning the string each dialog
 * yields.
 */
using Privito.Common.Notifying;

namespace Privito.Helpers {
  public static class DlgBox {
    public static string ShowSaveFileDialog(string filter) {
      return DialogBox.ShowSaveFileDialog(filter);
    }
    public static string ShowSaveFileDialog(string filter, string filename) {
      return DialogBox.ShowSaveFileDialog(filter, filename);
    }
    public static string ShowSaveFileDialog(string title, string filter, string filename) {
      return DialogBox.ShowSaveFileDialog(title, filter, filename);
    }

    public static string ShowOpenFileDialog(string filter) {
      // The open-file dialog maps onto DialogBox.ShowLoadFileDialog.
      return DialogBox.ShowLoadFileDialog(filter);
    }

    public static string ShowOpenFolderDialog() {
      return DialogBox.ShowOpenFolderDialog();
    }
  }
}
