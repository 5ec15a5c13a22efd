using System.Collections.Generic;
using System.Collections.ObjectModel;
using Privito.Common.PubSubEvents;
using Tools.Mvvm;
using ValUE.Business;

namespace ValUE.ViewModels
{
    /// <summary>
    /// The bar of running operations: one progress item per running task that is not a service,
    /// from its start to its end.
    /// </summary>
    public class OperationBarViewModel : ViewModelBase
    {
        private readonly Dictionary<ITask, ProgressItem> _items = new Dictionary<ITask, ProgressItem>();

        public OperationBarViewModel()
        {
            EventAggregator.Subscribe<TaskStartedEvent>(e => !e.Task.IsService, e => GuiFramework.InvokeUI(() => Update(e.Task)));
            EventAggregator.Subscribe<TaskProgressChangedEvent>(e => !e.Task.IsService, e => GuiFramework.InvokeUI(() => Update(e.Task)));
            EventAggregator.Subscribe<TaskFinishedEvent>(e => !e.Task.IsService, e => GuiFramework.InvokeUI(() =>
            {
                if (_items.Remove(e.Task, out var item))
                {
                    Items.Remove(item);
                }
            }));
        }

        public ObservableCollection<ProgressItem> Items { get; } = new ObservableCollection<ProgressItem>();

        /// <summary>
        /// ProgressItem does not notify, so a changed item is replaced in the list.
        /// </summary>
        private void Update(ITask task)
        {
            var item = new ProgressItem { Name = task.Name, Progress = task.Progress ?? 0 };
            if (_items.TryGetValue(task, out var old))
            {
                Items[Items.IndexOf(old)] = item;
            }
            else
            {
                Items.Add(item);
            }
            _items[task] = item;
        }
    }
}
