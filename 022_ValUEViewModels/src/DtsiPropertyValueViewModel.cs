using Privito.Common.PubSubEvents;
using ValUE.Business;

namespace ValUE.ViewModels
{
    /// <summary>
    /// The edited text value of one device-tree property. Every edit is checked by the schema's
    /// validator; the result is published as a DtPropertiErrorNotification and the edit as a
    /// DtChangedEvent.
    /// </summary>
    public class DtsiPropertyValueViewModel : ViewModelBaseExtended
    {
        private readonly XDtsiProperty _property;
        private readonly IDtsiPropertyValidator _validator;
        private readonly ChangesTracker _tracker;
        private string _error;

        public DtsiPropertyValueViewModel(XDtsiProperty property, DtsiValueKind kind, object dtsValue, IDtsiPropertyValidator validator, string[] enumValues, ChangesTracker tracker)
        {
            _property = property;
            _validator = validator;
            _tracker = tracker;
            Kind = kind;
            DtsValue = dtsValue;
            EnumValues = enumValues;
        }

        public DtsiValueKind Kind { get; }

        /// <summary>
        /// The value as parsed from the DTSI text.
        /// </summary>
        public object DtsValue { get; }

        public string[] EnumValues { get; }

        public string Value
        {
            get => _property.Value;
            set
            {
                if (_property.Value == value)
                {
                    return;
                }
                _property.Value = value;
                RaisePropertyChanged();
                RaisePropertyChanged(nameof(HasChanges));
                Error = _validator?.Validate(value);
                EventAggregator.Publish(new DtPropertiErrorNotification(_property.FullName, !string.IsNullOrEmpty(Error)));
                EventAggregator.Publish(new DtChangedEvent());
            }
        }

        public string Error
        {
            get => _error;
            private set => SetProperty(ref _error, value);
        }

        public bool HasChanges => _property.HasChanges;

        public void CommitChanges()
        {
            _property.CommitChanges();
            RaisePropertyChanged(nameof(HasChanges));
        }
    }
}
