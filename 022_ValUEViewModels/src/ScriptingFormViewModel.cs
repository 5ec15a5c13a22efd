/*
 * Backs a script-driven form as a dynamic object. Member sets store arbitrary named values in
 * _props, and member gets return the stored value or null for unknown names, so gets never fail.
 * Each get and set rebuilds Items on the UI thread for display. Method calls only echo their
 * arguments to the console and return the object itself, so calls can be chained.
 */
using System;
using System.Collections.Generic;
using System.Dynamic;

namespace ValUE.ViewModels
{
	public class ScriptingFormViewModel : DynamicObject
	{
		protected Dictionary<string, object> _props = new Dictionary<string, object>();

		/// <summary>
		/// Any method name is accepted. A null argument array is treated as empty.
		/// </summary>
		public override bool TryInvokeMember(InvokeMemberBinder binder, object[] args, out object result)
		{
			foreach (var arg in args ?? new object[0])
			{
				Console.WriteLine(string.Format("{0} : {1}", binder.Name, arg));
			}
			result = this;
			return true;
		}

		public override bool TryGetMember(GetMemberBinder binder, out object result)
		{
			lock (_props)
			{
				if (_props.ContainsKey(binder.Name))
				{
					result = _props[binder.Name];
				}
				else
				{
					result = null;
				}
				// Items are rebuilt even on a read, not only on writes.
				UpdateItems();
				return true;
			}
		}

		public override bool TrySetMember(SetMemberBinder binder, object value)
		{
			lock (_props)
			{
				if (_props.ContainsKey(binder.Name))
				{
					_props[binder.Name] = value;
				}
				else
				{
					_props.Add(binder.Name, value);
				}
				UpdateItems();
				Console.WriteLine(string.Format("{0} : {1}", binder.Name, value));
				return true;
			}
		}

		public NameValueViewModelCollection Items { get; } = new NameValueViewModelCollection();

		protected void UpdateItems()
		{
			// Items is cleared and refilled from _props inside the UI-thread callback; null values
			// appear with a null text.
			GuiFramework.InvokeUI(() =>
			{
				Items.Clear();
				foreach (var pair in _props)
				{
					Items.Add(new NameValueViewModel(pair.Key, pair.Value?.ToString()));
				}
			});
		}
	}
}
