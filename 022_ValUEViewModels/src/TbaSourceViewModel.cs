using System;
using ValUE.Business.Hif;

namespace ValUE.ViewModels
{
    /// <summary>
    /// A TBA logging source with its own test-bus enum T; the test bus starts at the value the
    /// derived class gives.
    /// </summary>
    public abstract class TbaSourceViewModel<T> : ViewModelBaseExtended where T : struct, Enum
    {
        private T _testBusSelect;

        protected TbaSourceViewModel(T testBusSelect)
        {
            _testBusSelect = testBusSelect;
        }

        public abstract TbaSource Type { get; }

        public T[] TestBusValues => (T[])Enum.GetValues(typeof(T));

        public T TestBusSelect
        {
            get => _testBusSelect;
            set
            {
                if (SetProperty(ref _testBusSelect, value))
                {
                    RaisePropertyChanged(nameof(IsPcsCfgEnabled));
                }
            }
        }

        public virtual bool IsTestBusSelectEnabled => true;

        /// <summary>
        /// Whether the PCS (coding) setting applies to the selected test bus.
        /// </summary>
        public virtual bool IsPcsCfgEnabled => false;
    }
}
