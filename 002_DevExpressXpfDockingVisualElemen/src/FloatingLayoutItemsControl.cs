/*
 * Hosts items in FloatingMultiTemplateControl containers and, before its window closes, asks each
 * generated container to clear its template.
 */
using DevExpress.Xpf.Bars;
using DevExpress.Xpf.Docking.VisualElements.Helpers;
using DevExpress.Xpf.Docking.VisualElements.Native;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;

namespace DevExpress.Xpf.Docking.VisualElements {
	public class FloatingLayoutItemsControl : LayoutItemsControl {
		static FloatingLayoutItemsControl() {
			var dependencyPropertyRegistrator = new DependencyPropertyRegistrator<FloatingLayoutItemsControl>();
			dependencyPropertyRegistrator.OverrideDefaultStyleKey(DefaultStyleKeyProperty);
		}

		/// <summary>
		/// Items that are already FloatingMultiTemplateControl serve as their own containers; any
		/// other item gets a new one from GetContainerForItemOverride.
		/// </summary>
		protected override bool IsItemItsOwnContainerOverride(object item) {
			return item is FloatingMultiTemplateControl;
		}
		protected override DependencyObject GetContainerForItemOverride() {
			return new FloatingMultiTemplateControl();
		}
		internal override void PrepareForWindowClosing() {
			for(int i = 0; i < Items.Count; i++) {
				// Items whose containers have not been generated yield null here and are skipped.
				var container = this.ItemContainerGenerator.ContainerFromIndex(i) as FloatingMultiTemplateControl;
				if(container != null) {
					container.QueryClearTemplate();
				}
			}
		}
	}
}
