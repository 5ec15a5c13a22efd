/*
 * Base for the view models, adding static helpers that run actions on the UI thread through
 * GuiFramework. Sync reconciles an observable collection of view models with entities: it matches
 * pairs with the predicate, creates and inserts missing view models in sorted order, removes
 * unmatched ones and returns both lists. Its collection edits are sent to the UI thread.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using Tools.Common;
using Privito.Common.Validation;
using Tools.Mvvm;

namespace ValUE.ViewModels
{
	public abstract class ViewModelBaseExtended : Tools.ViewModels.ValidatableViewModelBase, INotifyDataErrorInfo
	{
		public static void InvokeUI(Action action)
		{
			GuiFramework.InvokeUI(action);
		}

		public static System.Threading.Tasks.Task InvokeUIAsync(Action action)
		{
			return GuiFramework.InvokeUIAsync(action);
		}

		public static System.Threading.Tasks.Task InvokeUIAsync(int priority, Action action)
		{
			return GuiFramework.InvokeUIAsync(priority, action);
		}

		public static (IEnumerable<TViewModel> added, IEnumerable<TViewModel> removed) Sync<TEntity, TViewModel>(IEnumerable<TEntity> entities, ObservableCollection<TViewModel> vms, Func<TEntity, TViewModel, bool> predicate, Func<TEntity, TViewModel> newvm) where TViewModel : IComparable<TViewModel>
		{
			List<TViewModel> added = new List<TViewModel>();
			List<TViewModel> removed = new List<TViewModel>();

			foreach (var entity in entities)
			{
				// SingleOrDefault throws if more than one view model matches an entity, so matches
				// must be unique.
				TViewModel vm = vms.SingleOrDefault(x => predicate(entity, x));
				if (vm == null)
				{
					vm = newvm(entity);
					InvokeUI(() => vms.AddAndSort(vm));
					added.Add(vm);
				}
			}

			// ToArray takes a snapshot so removals cannot disturb this loop.
			foreach (var vm in vms.ToArray())
			{
				if (entities.SingleOrDefault(x => predicate(x, vm)) == null)
				{
					InvokeUI(() => vms.Remove(vm));
					removed.Add(vm);
				}
			}

			return (added: added, removed: removed);
		}
	}
}
