/*
 * Shows a parameter's options as buttons. Pressing a button sets the parameter to the option
 * passed as the command argument and runs the owning action at once.
 */
using System.Collections.Generic;
using System.Windows.Input;
using Tools.Common;
using Tools.Mvvm;
using ValUE.Business;
using ValUE.Business.Plugins;

namespace ValUE.ViewModels
{
    public class PluginActionParameterButtonsViewModel : PluginActionParameterPresenterViewModel
    {
        public PluginActionParameterButtonsViewModel(PluginActionParameterViewModel parameter) : base(parameter)
        {
        }

        public IEnumerable<PluginActionParameterOption> Options { get { return ParameterModel.Parameter.Options; } }

        public ICommand ExecuteCommand
        {
           get{ return new RelayCommand<object>(Execute); }
        }

        void Execute(object option)
        {
            // The value is assigned before Execute, so the action runs with the option that was
            // just chosen.
            ParameterModel.Parameter.Value = option;
            ParameterModel.ActionModel.Execute();
        }
    }
}
