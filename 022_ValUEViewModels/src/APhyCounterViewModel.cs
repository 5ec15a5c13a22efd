/*
 * Wraps APhy counters for display, and Create picks the view model from the counter's runtime
 * type. Refresh copies the counter's value into Value. The BIST BER and PER variants then show the
 * NoError text instead when the value is at or below the counter's NoErrorValue. Reset calls the
 * counter's Reset and acts only when that returns true: the base refreshes, while the BIST
 * variants show "N/A".
 */
using System.Runtime.CompilerServices;
using System.ComponentModel.DataAnnotations;
using ValUE.Business.Programming;
using Microsoft.Win32;
using Privito.Regs;
using ValUE.Common;
using ValUE.Common.Resources;
using Tools.Mvvm;
using ValUE.Business;

namespace ValUE.ViewModels
{
	public class APhyCounterViewModel : CounterViewModel
	{
		protected APhyCounter _counter;
		protected const string N_A = "N/A";

		public APhyCounterViewModel(Counter c) : base(c) 
		{
			ResetCommand = new RelayCommand(Reset);
			_counter = Counter as APhyCounter;
			Value = 0;
		}

		public RelayCommand ResetCommand { get; }

		protected virtual void Reset()
		{
			if (_counter.Reset())
				Refresh();
		}

		public virtual void Refresh()
		{
			Value = Counter.Value;
		}

		public static APhyCounterViewModel Create(Counter c)
		{
			// PER is checked before BER, and any other counter gets the plain view model.
			if (c is APhyBistPerCounter) return new APhyBistPerCounterViewModel(c);

			if (c is APhyBistBerCounter) return new APhyBistBerCounterViewModel(c);

			return new APhyCounterViewModel(c);
		}
	}

	public class APhyBistBerCounterViewModel : APhyCounterViewModel
	{
		public APhyBistBerCounterViewModel(Counter c) : base(c)
		{
			// This overwrites the 0 set by the base constructor, so BIST counters show "N/A" until
			// they are first refreshed.
			Value = N_A;
		}

		public override void Refresh()
		{
			base.Refresh();

			if (Counter is APhyBistBerCounter berCounter)
			{
				if (berCounter.Value <= berCounter.NoErrorValue)
					Value = CommonStrings.NoError;
			}
		}

		protected override void Reset()
		{
			if (_counter.Reset())
				Value = N_A;
		}
	}

	public class APhyBistPerCounterViewModel : APhyCounterViewModel
	{
		public APhyBistPerCounterViewModel(Counter c) : base(c)
		{
			Value = N_A;
		}

		public override void Refresh()
		{
			base.Refresh();

			if (Counter is APhyBistPerCounter perCounter)
			{
				if (perCounter.Value <= perCounter.NoErrorValue)
					Value = CommonStrings.NoError;
			}
		}

		protected override void Reset()
		{
			if (_counter.Reset())
				Value = N_A;
		}
	}
}
