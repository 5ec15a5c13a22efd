/*
 * Runs the options dialog: it builds the list of option pages, tracks the page shown and blocks
 * switching away from a page that has errors. Loading, resetting and applying all work the same
 * way, by passing one visitor over every page through Accept. The view model listens to the shown
 * page's ErrorsChanged event and re-announces IsSettingsOk so the buttons can update. AcceptAction
 * and CancelAction, set by the owner, close the dialog after apply or cancel.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Tools.Mvvm;
using ValUE.Common;

namespace ValUE.ViewModels.Options
{
    public class OptionsMainViewModel : ViewModelBaseExtended
    {
        public ObservableCollection<OptionsViewModelBase> Groups { get; private set; }

        private OptionsViewModelBase _selectedGroup;
        public OptionsViewModelBase SelectedGroup
        {
            get { return _selectedGroup; }
            set
            {
                // Switching pages is refused while the current page has errors, so the user can't
                // leave an invalid page.
                if (!IsSettingsOk)
                {
                    throw new Exception("Try to change selected view model when settings is incorrect");
                }

                if (_selectedGroup != null)
                {
                    // The handler is moved from the old page to the new one, so only the shown
                    // page's errors drive IsSettingsOk.
                    _selectedGroup.ErrorsChanged -= SelectedGroup_ErrorsChanged;
                }

                SetProperty(ref _selectedGroup, value);

                _selectedGroup.ErrorsChanged += SelectedGroup_ErrorsChanged;
                // The new page may have a different error state, so the buttons bound to
                // IsSettingsOk must check again.
                base.RaisePropertyChanged("IsSettingsOk");
            }
        }

        /// <summary>
        /// Treats "no page chosen" as fine, because a null HasErrors is not equal to true.
        /// </summary>
        public bool IsSettingsOk => SelectedGroup?.HasErrors != true;

        private ICommand _setToDefaultCommand;
        public ICommand SetToDefaultCommand
        {
            get
            {
                return _setToDefaultCommand ?? (_setToDefaultCommand = new RelayCommand(OnSetToDefault));
            }
        }
        
        private ICommand _applySettingsCommand;
        public ICommand ApplySettingsCommand
        {
            get
            {
                return _applySettingsCommand ?? (_applySettingsCommand = new RelayCommand(OnApplySettings));
            }
        }

        private ICommand _cancelSettingsCommand;
        public ICommand CancelSettingsCommand
        {
            get
            {
                return _cancelSettingsCommand ?? (_cancelSettingsCommand = new RelayCommand(OnCancelSettings));
            }
        }

        public Action AcceptAction { get; set; }
        public Action CancelAction { get; set; }

        public OptionsMainViewModel()
        {
            Groups = CreateGroups();
            // The first page is set before values load, so at this point IsSettingsOk rests on
            // empty values. Single throws unless exactly one general page exists, and CreateGroups
            // always adds one.
            SelectedGroup = Groups.Single(vm => vm is OptionsGeneralViewModel);

            var visitor = new OptionsLoadSettings();

            foreach (var viewModel in Groups)
            {
                viewModel.Accept(visitor);
            }
        }

        private ObservableCollection<OptionsViewModelBase> CreateGroups()
        {
            var groups = new ObservableCollection<OptionsViewModelBase>();

            groups.Add(new OptionsGeneralViewModel());
            groups.Add(new OptionsCommunicationViewModel());
            groups.Add(new OptionsLoggingViewModel());

            // Data management and UPT mapping pages appear only in the default and RnD editions,
            // and the advanced page only in admin mode.
            if (ValUEEnv.Edition.IsDefaultOrRnD())
            {
                groups.Add(new OptionsDataManagementViewModel());
                groups.Add(new OptionsUptFileNumberMappingsViewModel());
            }

            if (ValUEEnv.IsAdminMode)
            {
                groups.Add(new OptionsAdvancedViewModel());
            }

            return groups;
        }

        private void SelectedGroup_ErrorsChanged(object sender, DataErrorsChangedEventArgs e)
        {
            // The page's error set changed, so the dialog's own OK state has to be re-read.
            base.RaisePropertyChanged("IsSettingsOk");
        }

        private void OnSetToDefault()
        {
            var visitor = new OptionsDefaultSettings();

            foreach (var viewModel in Groups)
            {
                viewModel.Accept(visitor);
            }
        }

        private void OnApplySettings()
        {
            var visitor = new OptionsApplySettings();

            foreach (var viewModel in Groups)
            {
                viewModel.Accept(visitor);
            }

            // After applying, the shown page is detached from this view model before the owner's
            // accept action runs.
            SelectedGroup.ErrorsChanged -= SelectedGroup_ErrorsChanged;
            AcceptAction();
        }

        private void OnCancelSettings()
        {
            // Cancel passes no visitor over the pages, so nothing edited is written back; it only
            // detaches and hands control to the owner.
            SelectedGroup.ErrorsChanged -= SelectedGroup_ErrorsChanged;
            CancelAction();
        }
    }
}
