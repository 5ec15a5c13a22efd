/*
 * Base for dialog view models: the Apply and Cancel commands both close through CloseAction,
 * passing true or false, and Apply is enabled only while CanApply is true.
 */
using System;
using System.Windows.Input;
using Tools.Mvvm;

namespace ValUE.ViewModels
{
    public abstract class ModalDialogViewModel : ViewModelBaseExtended
    {
        public Action<bool> CloseAction;

        public ICommand ApplyCommand { get; }
        public ICommand CancelCommand { get; }

        protected virtual bool CanApply => true;

        public ModalDialogViewModel()
        {
            ApplyCommand = new RelayCommand(OK, () => CanApply);
            CancelCommand = new RelayCommand(Cancel);
        }

        protected virtual void OK()
        {
            Close(true);
        }

        protected virtual void Cancel()
        {
            Close(false);
        }

        private void Close(bool isOk)
        {
            // Nothing happens when no CloseAction has been assigned.
            CloseAction?.Invoke(isOk);
        }
    }
}
