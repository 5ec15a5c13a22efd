/*
 * Keyed access over a list of string name-value pairs: reading returns the first match's value or
 * null, and writing adds, updates or removes an entry on the UI thread.
 */
using System.Collections.ObjectModel;
using System.Linq;
using Privito.Helpers;

namespace ValUE.ViewModels
{
    public class NameValueViewModelCollection : ObservableCollection<NameValueViewModel>
    {
        public string this[string index]
        {
            get => this.FirstOrDefault(x => x.Name == index)?.Value;
            set
            {
                GuiFramework.InvokeUI(() =>
                {
                    var item = this.FirstOrDefault(x => x.Name == index);
                    // Assigning null removes the first matching entry, if any; for example c["a"]
                    // = "1" adds an entry, a second assignment updates it, and c["a"] = null
                    // removes it.
                    if (value == null)
                    {
                        if (item != null)
                        {
                            Remove(item);
                        }
                    }
                    else
                    {
                        if (item == null)
                        {
                            item = new NameValueViewModel(index);
                            Add(item);
                        }
                        item.Value = value;
                    }
                });
            }
        }
    }
}
