/*
 * Message carrying, as Entity, the filter whose active state changed.
 */
using System;
using Tools.Mvvm;

namespace ValUE.ViewModels
{
	public class FilterStateChanged
	{
		public Object Entity { get; set; }
	}
}
