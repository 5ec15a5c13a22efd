/*
 * Abstract base for the editors that present one plugin action parameter. It subscribes to
 * value-changed events for its own parameter and forwards them to an overridable hook. Create
 * chooses the concrete editor from the template in the parameter definition's config.
 */
using ValUE.Business.Plugins;
using Privito.Common.PubSubEvents;
using ValUE.Business;

namespace ValUE.ViewModels
{
    public abstract class PluginActionParameterPresenterViewModel : ViewModelBaseExtended
    {
        public PluginActionParameterViewModel ParameterModel { get; }

        public PluginActionParameterPresenterViewModel(PluginActionParameterViewModel parameter)
        {
            ParameterModel = parameter;
            // The subscription is made in the base constructor. Every editor therefore reacts to
            // value changes without subscribing itself, and only events whose Parameter is this
            // one pass the filter.
            EventAggregator.Subscribe<PluginActionParameterValueChangedEvent>(
                e => e.Parameter == ParameterModel.Parameter,
                e => OnParameterValueChanged());
        }

        /// <summary>
        /// Does nothing by default. Editors override it to re-announce the properties they derive
        /// from the value.
        /// </summary>
        protected virtual void OnParameterValueChanged() { }

        /// <summary>
        /// Maps each template to one editor class. RadioButtons gets a subclass that reuses the
        /// combo-box behaviour. Any template value not listed throws an exception whose message
        /// names that value.
        /// </summary>
        public static PluginActionParameterPresenterViewModel Create(PluginActionParameterViewModel parameter)
        {
            switch (parameter.Parameter.Definition.Config.Template)
            {
                case PluginParameterTemplate.TextBox:
                    return new PluginActionParameterTextBoxViewModel(parameter);
                case PluginParameterTemplate.File:
                    return new PluginActionParameterFileViewModel(parameter);
                case PluginParameterTemplate.CheckBox:
                    return new PluginActionParameterCheckBoxViewModel(parameter);
                case PluginParameterTemplate.ComboBox:
                    return new PluginActionParameterComboBoxViewModel(parameter);
                case PluginParameterTemplate.RadioButtons:
                    return new PluginActionParameterRadioButtonsViewModel(parameter);
                case PluginParameterTemplate.Buttons:
                    return new PluginActionParameterButtonsViewModel(parameter);
                case PluginParameterTemplate.CheckBoxes:
                    return new PluginActionParameterCheckBoxesViewModel(parameter);
                case PluginParameterTemplate.TextBlock:
                    return new PluginActionParameterTextBlockViewModel(parameter);
                case PluginParameterTemplate.Progress:
                    return new PluginActionParameterProgressViewModel(parameter);
                default:
                    throw new System.Exception(string.Format("Unknown {0} enum member: {1}.", nameof(PluginParameterTemplate), parameter.Parameter.Definition.Config.Template));
            }
        }
    }
}
