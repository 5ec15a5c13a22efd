using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace BuddyUpdater {
  /// <summary>Visual style of a button: accent, outline or text link.</summary>
  public enum ButtonKind { Primary, Outline, Link }
}
