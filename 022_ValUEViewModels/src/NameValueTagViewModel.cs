/*
 * A bindable name and value pair with an extra Tag for caller data that raises no change
 * notification.
 */
using Tools.Mvvm;

namespace ValUE.ViewModels
{
    public class NameValueTagViewModel<TValue, TTag> : ViewModelBase
    {
        private string _name;
        private TValue _value;

        /// <summary>
        /// The value starts as TValue's default, such as 0 or null.
        /// </summary>
        public NameValueTagViewModel(string name) : this(name, default(TValue)) { }

        public NameValueTagViewModel(string name, TValue value)
        {
            _name = name;
            _value = value;
        }

        public string Name
        {
            get { return _name; }
            set { SetProperty(ref _name, value); }
        }

        public TValue Value
        {
            get { return _value; }
            set
            {
                SetProperty(ref _value, value);
            }
        }

        public TTag Tag { get; set; }

        public override string ToString()
        {
            // The text joins the base ToString, Name and Value with " : " separators.
            return string.Format("{0} : {1} : {2}", base.ToString(), Name, Value);
        }
    }
}
