using System;
using System.Drawing;
using System.Windows.Forms;

namespace BuddyUpdater {
  /// <summary>Control.DrawToBitmap with the control's children, for the window's PNG captures.</summary>
  static class Snapshot {
    // Mono's DrawToBitmap paints the control alone, not its children.
    private static readonly bool childrenLeftOut = Type.GetType("Mono.Runtime") != null;

    /// <summary>Draws the control into bounds of the image; where the runtime leaves the children out, each
    /// visible child is drawn at its offset, bottom of the z-order first, clipped to its parent.</summary>
    public static void Draw(Control control, Bitmap image, Rectangle bounds) {
      control.DrawToBitmap(image, bounds);
      if (!childrenLeftOut) return;
      using (var g = Graphics.FromImage(image)) {
        g.SetClip(bounds);
        for (int i = control.Controls.Count - 1; i >= 0; i--) {
          Control child = control.Controls[i];
          if (!child.Visible || child.Width <= 0 || child.Height <= 0) continue;
          using (var part = new Bitmap(child.Width, child.Height)) {
            Draw(child, part, new Rectangle(Point.Empty, child.Size));
            g.DrawImage(part, new Rectangle(bounds.X + child.Left, bounds.Y + child.Top, child.Width, child.Height));
          }
        }
      }
    }
  }
}
