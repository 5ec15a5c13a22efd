/*
 * Edits a file-path parameter. The path can be typed or picked in a load-file dialog. It is
 * validated through PluginActionParameterValidatorAttribute, and a placeholder text is shown when
 * it is empty.
 */
using System.ComponentModel.DataAnnotations;
using System.Windows.Input;
using Tools.Mvvm;
using Privito.Common;
using Privito.Common.Notifying;
using ValUE.Business;
using ValUE.Business.Plugins;

namespace ValUE.ViewModels
{
    public class PluginActionParameterFileViewModel : PluginActionParameterPresenterViewModel
    {
        public PluginActionParameterFileViewModel(PluginActionParameterViewModel parameter) : base(parameter)
        {
            // The validator is given this parameter and then run once, so an invalid starting
            // value is flagged before any edit.
            InitValidator<PluginActionParameterValidatorAttribute>(nameof(Value), v => v.Parameter = parameter.Parameter);
            ValidateProperty(nameof(Value));
        }

        [PluginActionParameterValidator]
        public string Value
        {
            get { return ParameterModel.Parameter.ValueString; }
            set
            {
                // Null becomes empty and surrounding whitespace is trimmed. For example, " a.txt "
                // is stored as "a.txt".
                ParameterModel.Parameter.Value = (value??string.Empty).Trim();
                ValidateProperty(nameof(Value));
                // ValueText is computed from Value, so it must be re-announced after every change.
                RaisePropertyChanged(nameof(ValueText));
            }
        }

        public string ValueText
        {
            // An empty value shows the placeholder text instead of a blank field.
            get{ return Value != string.Empty ? Value : "No file chosen";}
        }


        public ICommand OpenCommand
        {
            get { return new RelayCommand(Open); }
        }

        void Open()
        {
            var value = DialogBox.ShowLoadFileDialog(ParameterModel.Parameter.Config.Filter);
            // When the dialog returns null, the current value is left unchanged.
            if (value != null) Value = value;
        }

        protected override void OnParameterValueChanged()
        {
            RaisePropertyChanged(nameof(Value));
        }
    }
}
