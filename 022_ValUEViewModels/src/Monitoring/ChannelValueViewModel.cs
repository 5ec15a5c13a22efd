/*
 * Holds one channel's checked state and value of type T for binding; whether the channel is
 * visible, and whether it starts checked, both come from whether the chip reports that port id as
 * an enabled A-PHY port.
 */
namespace ValUE.ViewModels.Monitoring
{
    using ValUE.Business;

    public class ChannelValueViewModel<T> : ViewModelBaseExtended
    {
        Chip _chip;
        byte _id;
        bool _isChecked;
        T _value;

        public string Title { get; }

        public ChannelValueViewModel(Chip chip, byte id, string title)
        {
            _chip = chip;
            _id = id;
            Title = title;

            Init();
        }

        public bool IsVisible { get; private set; } = false;
        public bool IsChecked
        {
            get => _isChecked;
            set => SetProperty(ref _isChecked, value);
        }
        public T Value
        {
            get => _value;
            set => SetProperty(ref _value, value);
        }

        private void Init()
        {
            // The byte id is widened to short for the chip query; IsVisible is only assigned here,
            // so it is fixed for the life of the object.
            IsVisible = _chip.IsAPhyPortEnabled((short)_id);
            IsChecked = _chip.IsAPhyPortEnabled((short)_id);
        }
    }
}
