/*
 * Dialog for overriding a chip's hardware strap settings: a gear for each APhy port and, on Va7044
 * chips, a boot mode. ReadConfiguration clears the selections, loads the stored overrides on a
 * background task, and copies them back on the UI thread. OK and ApplyAndResetCommand build
 * chip-specific config data from the selections and apply it in the background. Both close the
 * dialog without waiting for that task.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Tools.Mvvm;
using ValUE.Business;
using ValUE.Business.Programming;
using ValUE.Common;
using ValUE.Common.Resources;
using Privito.Communication.APhy;
using Privito.Discovering;

namespace ValUE.ViewModels
{
	public class APhyOverrideStrapsDialogViewModel : ModalDialogViewModel
	{
		#region Private Members

		Chip _chip;
		NameValueViewModel<byte?> _va7044BootMode;

		#endregion

		#region Constructor

		public APhyOverrideStrapsDialogViewModel(Chip chip)
		{
			_chip = chip;

			// Each boot-mode choice pairs a label with the byte written to the config; the first
			// choice is given only a label.
			Va7044BootModes = new List<NameValueViewModel<byte?>>
			{
				new NameValueViewModel<byte?>(CommonStrings.ConfiguredByHwStraps),
				new NameValueViewModel<byte?>("Firmware", 0),
				new NameValueViewModel<byte?>("SW Protocol", 1)
			};

		    Gears = _chip.APhyPorts.Select(x => new GearViewModel(x)).ToList();
		}

		#endregion

		#region Properties

		public IEnumerable<NameValueViewModel<byte?>> Va7044BootModes { get; }

		public NameValueViewModel<byte?> Va7044BootMode
		{
			get { return _va7044BootMode; }
			set { SetProperty(ref _va7044BootMode, value); }
		}

		public IEnumerable<GearViewModel> Gears { get; private set; }

		public bool IsApplyButtonVisible
		{
			get { return ValUEEnv.Edition.IsRnD(); }
		}

		public bool IsBootModeVisible
		{
			get { return _chip.IsVa7044(); }
		}
		#endregion

		public void ReadConfiguration()
		{
			// Clearing first leaves the selectors blank if loading fails or finds no overrides.
			foreach (var item in Gears)
				item.Gear = null;

			Va7044BootMode = null;

			Task.Run(() =>
			{
				var cfg = Va70xxStrapPinsConfig.Create(_chip);
				if (cfg.LoadOverrides())
				{
					InvokeUI(() =>
					{
						for (int i = 0; i < cfg.APhyGears.Length; i++)
						{
							// Gear index i in the loaded config goes to the port whose Id is i,
							// and indices with no such port are skipped. A gear value that matches
							// no option leaves that selector empty.
							var item = Gears.FirstOrDefault(x => x.Port.Id == i);
							if (item != null)
								item.Gear = item.Gears.FirstOrDefault(x => x.Value == cfg.APhyGears[i]);
						}

						if (_chip.IsVa7044())
						{
							if (cfg is Va7044StrapPinsConfig va7044Cfg)
							{
								Va7044BootMode = Va7044BootModes.FirstOrDefault(x => x.Value == va7044Cfg.BootMode);
							}
						}
					});
				}
			});
		}

		/// <summary>
		/// Each read of this property creates a new command. It closes the dialog through base.OK
		/// rather than the overridden OK, so the config is applied once, inside the task. The chip
		/// is reset only when ApplyConfig returns true.
		/// </summary>
		public ICommand ApplyAndResetCommand => new RelayCommand(() =>
		{
			Task.Run(() =>
			{
				if (ApplyConfig())
				{
					if (_chip.IsAPhyApp() && _chip.IsVa7044())
					{
						_chip.Port.APhySync.PushReset();
					}
					else
					{
						try
						{
							ProgrammingOperation.CreateApi<ResetOperation>(_chip, ProgrammingConfig.Default)
								.Reset(_chip);
						}
						catch (Exception ex)
						{
							// A failed reset is logged against the chip's port and not rethrown.
							Logs.Get(_chip.PortName).Warn("Failed to reset chip.", ex);
						}
					}
				}
			});

			base.OK();
		});

		protected override bool CanApply => true;

		protected override void Cancel()
		{
			base.Cancel();
		}

		protected override void OK()
		{
			Task.Run(() => ApplyConfig());
			base.OK();
		}

		/// <summary>
		/// Returns false for chips that are neither Va7031 nor Va7044, or when the factory returns
		/// a different config type; otherwise it returns the result of Apply. An unselected gear or
		/// boot mode is passed on as null.
		/// </summary>
		private bool ApplyConfig()
		{
			var rv = false;

			if (_chip.IsVa7031())
			{
				var cfg = new Va7031StrapPinsConfigData
				{
					BootFromEprom = null,
					Gear = Gears.FirstOrDefault(x => x.Port.IsAPhy && x.Port.Id == 0)?.Gear?.Value
				};

				rv = Va70xxStrapPinsConfig.Create(_chip) is Va7031StrapPinsConfig strapsCfg ? strapsCfg.Apply(cfg) : false;
			}
			else if (_chip.IsVa7044())
			{
				var cfg = new Va7044StrapPinsConfigData
				{
					BootMode = Va7044BootMode?.Value
				};

				// Va7044 fills four gear slots from APhy ports 0 to 3, and a missing port leaves
				// its slot null.
				for (int portIndex = 0; portIndex < 4; portIndex++)
					cfg.Gears[portIndex] = Gears.FirstOrDefault(x => x.Port.IsAPhy && x.Port.Id == portIndex)?.Gear?.Value;

				rv = Va70xxStrapPinsConfig.Create(_chip) is Va7044StrapPinsConfig strapsCfg ? strapsCfg.Apply(cfg) : false;
			}

			return rv;
		}

		/// <summary>
		/// Holds one port's gear choices: a hardware-strap entry given only a label, followed by
		/// Gear1 to Gear4.
		/// </summary>
		public class GearViewModel : ViewModelBaseExtended
		{
			private NameValueViewModel<APhyLinkGearModeEnum?> _gear;

			public APhyPort Port { get; }

			public GearViewModel(APhyPort port)
			{
				Port = port;

				Gears = new List<NameValueViewModel<APhyLinkGearModeEnum?>>
				{
					new NameValueViewModel<APhyLinkGearModeEnum?>(CommonStrings.ConfiguredByHwStraps),
					new NameValueViewModel<APhyLinkGearModeEnum?>(APhyLinkGearModeEnum.Gear1.ToText(), APhyLinkGearModeEnum.Gear1),
					new NameValueViewModel<APhyLinkGearModeEnum?>(APhyLinkGearModeEnum.Gear2.ToText(), APhyLinkGearModeEnum.Gear2),
					new NameValueViewModel<APhyLinkGearModeEnum?>(APhyLinkGearModeEnum.Gear3.ToText(), APhyLinkGearModeEnum.Gear3),
					new NameValueViewModel<APhyLinkGearModeEnum?>(APhyLinkGearModeEnum.Gear4.ToText(), APhyLinkGearModeEnum.Gear4),
				};
			}

			public string Name
			{
				get { return Port.DisplayName; }
			}

			public IEnumerable<NameValueViewModel<APhyLinkGearModeEnum?>> Gears { get; }

			public NameValueViewModel<APhyLinkGearModeEnum?> Gear
			{
				get { return _gear; }
				set { SetProperty(ref _gear, value); }
			}
		}
	}
}
