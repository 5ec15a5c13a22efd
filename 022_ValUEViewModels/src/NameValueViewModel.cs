/*
 * A bindable name and value pair whose setters raise change notifications, plus a string-valued
 * form used by NameValueViewModelCollection.
 */
using Tools.Mvvm;

namespace ValUE.ViewModels
{
    public class NameValueViewModel<TValue> : ViewModelBase
    {
        private string _name;
        private TValue _value;

        /// <summary>
        /// Without a value, Value starts at default(TValue), for example null for strings.
        /// </summary>
        public NameValueViewModel(string name) : this(name, default(TValue)) { }

        public NameValueViewModel(string name, TValue value)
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

        public override string ToString()
        {
            // Gives the base ToString, Name and Value joined by " : "; a null Value prints as an
            // empty string.
            return string.Format("{0} : {1} : {2}", base.ToString(), Name, Value);
        }
    }
}

namespace ValUE.ViewModels
{
    /// <summary>
    /// A name with a text value, as the script form shows its members.
    /// </summary>
    public class NameValueViewModel : NameValueViewModel<string>
    {
        /// <summary>
        /// Value starts as null.
        /// </summary>
        public NameValueViewModel(string name) : base(name) { }

        public NameValueViewModel(string name, string value) : base(name, value) { }
    }
}
