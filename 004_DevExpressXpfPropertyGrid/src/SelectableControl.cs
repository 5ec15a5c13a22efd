/*
 * A WPF control with a bool IsSelected dependency property, false by default, whose default style
 * is looked up by its own type.
 */
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using DevExpress.Xpf.Utils;

namespace DevExpress.Xpf.PropertyGrid {
    public class SelectableControl : Control {
        public static readonly DependencyProperty IsSelectedProperty;

        static SelectableControl() {
            IsSelectedProperty = DependencyPropertyManager.Register("IsSelected", typeof(bool), typeof(SelectableControl), new FrameworkPropertyMetadata(false));
            // Without this override, WPF would look up the style key inherited from Control rather
            // than a theme style keyed to SelectableControl.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(SelectableControl), new FrameworkPropertyMetadata(typeof(SelectableControl)));
        }


        public bool IsSelected {
            get { return (bool)GetValue(IsSelectedProperty); }
            set { SetValue(IsSelectedProperty, value); }
        }
    }
}
