/*
 * ICommand wrappers around delegates for view bindings. RelayCommand runs an Action and reports
 * CanExecute from an optional Func<bool>, which ObservesCanExecute can replace after construction.
 * RelayCommand<T> casts the command parameter to T and can always execute.
 */
using System;
using System.Windows.Input;

namespace Tools.Mvvm
{
    public class RelayCommand : ICommand
    {
        private readonly Action _execute;
        private Func<bool> _canExecute;

        public RelayCommand(Action execute, Func<bool> canExecute = null)
        {
            _execute = execute ?? throw new ArgumentNullException(nameof(execute));
            _canExecute = canExecute;
        }

        /// <summary>
        /// Nothing signals a change here: a view asks CanExecute again when it refreshes.
        /// </summary>
        public event EventHandler CanExecuteChanged
        {
            add { }
            remove { }
        }

        /// <summary>
        /// With no condition the command can always execute; otherwise the condition is evaluated
        /// anew on each call.
        /// </summary>
        public bool CanExecute(object parameter) => _canExecute == null || _canExecute();

        public void Execute(object parameter) => _execute();

        /// <summary>
        /// Sets the condition CanExecute reports, e.g. a view model's bool property.
        /// </summary>
        public RelayCommand ObservesCanExecute(Func<bool> canExecute)
        {
            _canExecute = canExecute;
            return this;
        }
    }

    public class RelayCommand<T> : ICommand
    {
        private readonly Action<T> _execute;

        public RelayCommand(Action<T> execute)
        {
            _execute = execute ?? throw new ArgumentNullException(nameof(execute));
        }

        public event EventHandler CanExecuteChanged
        {
            add { }
            remove { }
        }

        public bool CanExecute(object parameter) => true;

        /// <summary>
        /// A parameter of another type throws InvalidCastException here, and null throws
        /// NullReferenceException when T is a value type.
        /// </summary>
        public void Execute(object parameter) => _execute((T)parameter);
    }
}
