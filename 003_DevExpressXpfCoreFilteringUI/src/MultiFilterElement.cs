/*
 * Two WPF controls for a filtering UI: a filter element whose model is a multi-value model built
 * with a template selector looked up on the element itself, and a content control holding an
 * optional value count with a flag for showing it. Both set their default style key to their own
 * type, so their look comes from a style keyed by that type.
 */
namespace DevExpress.Xpf.Core.FilteringUI {
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media.Animation;
    using DevExpress.Data;

    public class MultiFilterElement : FilterElement {
        static MultiFilterElement() {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(MultiFilterElement), new FrameworkPropertyMetadata(typeof(MultiFilterElement)));
        }
        public MultiFilterElement() : base(typeof(MultiFilterModel)) {
        }
        /// <summary>
        /// Builds the model for the given client, passing null as the factory's second argument and
        /// a selector resolved from this element.
        /// </summary>
        internal override FilterModelBase CreateFilterModel(FilterModelClient client) {
            return MultiFilterModelFactory.CreateMultiElementModel(client, null, FilterSelectorTemplatesHelper.GetMultiElementTemplateSelector(this));
        }
    }
    public class ValueCountContentControl : ContentControl {
        public static readonly DependencyProperty CountProperty;
        public static readonly DependencyProperty ShowCountProperty;
        static ValueCountContentControl() {
            Type ownerType = typeof(ValueCountContentControl);
            // Null by default, so no count is held until one is set; ShowCount below defaults to
            // true.
            CountProperty = DependencyProperty.Register("Count", typeof(int?), ownerType, new PropertyMetadata(null));
            ShowCountProperty = DependencyProperty.Register("ShowCount", typeof(bool), ownerType, new PropertyMetadata(true));
            DefaultStyleKeyProperty.OverrideMetadata(ownerType, new FrameworkPropertyMetadata(ownerType));
        }
        public ValueCountContentControl() {
        }
        public int? Count {
            get { return (int?)GetValue(CountProperty); }
            set { SetValue(CountProperty, value); }
        }
        public bool ShowCount {
            get { return (bool)GetValue(ShowCountProperty); }
            set { SetValue(ShowCountProperty, value); }
        }
    }
}
