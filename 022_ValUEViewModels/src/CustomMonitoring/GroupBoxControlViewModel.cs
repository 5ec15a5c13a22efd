/*
 * Builds a group box view model by wrapping each child control in the matching text box or combo
 * box view model, keeping the children's order, and publishes the result as an observable
 * collection.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using ValUE.Business.CustomMonitoring;

namespace ValUE.ViewModels.CustomMonitoring
{
    public class GroupBoxControlViewModel: ControlViewModel
    {
        public GroupBoxControl Item { get { return Control as GroupBoxControl; } }

        public GroupBoxControlViewModel(GroupBoxControl groupBox) : base (groupBox)
        {
            List<ControlViewModel> list = new List<ControlViewModel>();
            foreach (var control in Item.Items)
            {
                // A child that is neither a text box nor a combo box throws ArgumentException, so
                // the whole group fails to build.
                if (control is TextBoxControl textBox)
                    list.Add(new TextBoxControlViewModel(textBox));
                else if (control is ComboBoxControl comboBox)
                    list.Add(new ComboBoxControlViewModel(comboBox));
                else
                    throw new ArgumentException(nameof(control));
            }

            Items = new ObservableCollection<ControlViewModel>(list);
        }

        public ObservableCollection<ControlViewModel> Items { get; private set; }
    }
}
