/*
 * A context menu entry pairing a caption with a command that runs the given action.
 */
using System;
using System.Windows.Input;
using Tools.Mvvm;

namespace ValUE.ViewModels
{
    public class MenuItemViewModel : ViewModelBase
    {
        public string Name { get; }
        public ICommand Command { get; }

        public MenuItemViewModel(string name, Action action)
        {
            Name = name;
            Command = new RelayCommand(action);
        }
    }
}
