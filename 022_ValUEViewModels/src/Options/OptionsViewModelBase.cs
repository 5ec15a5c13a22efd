/*
 * Base for every options page: it gives the page a name, adds a per-setting validation map to the
 * usual error state, and adds visibility flags for each product edition. It also declares Accept,
 * which visitors use to reach each concrete page.
 */
using System.Collections.Generic;
using System.Linq;
using ValUE.Common;

namespace ValUE.ViewModels.Options
{
    public abstract class OptionsViewModelBase : ViewModelBaseExtended
    {
        public string Name { get; }

        /// <summary>
        /// A setting stored with false counts as an error even when no validator attribute reported
        /// one. Changing this map raises nothing by itself, so UpdateValidationStatus must be
        /// called afterwards.
        /// </summary>
        public Dictionary<string, bool> ValidationStatusPerSetting;
        public OptionsViewModelBase(string name)
        {
            Name = name;
            ValidationStatusPerSetting = new Dictionary<string, bool>();
        }

        public override bool HasErrors => base.HasErrors || ValidationStatusPerSetting.Any(item => !item.Value);
        public void UpdateValidationStatus()
        {
            // Raises ErrorsChanged so listeners such as the options dialog re-read HasErrors after
            // the map above changed.
            base.RaiseErrorsChanged("UpdateValidationStatus");
        }

        #region Additional visibility functions

        public bool UartSettingsVisible => !ValUEEnv.Edition.IsAPhy();
        public bool APhySettingsVisible => ValUEEnv.Edition.IsAPhyOrRnD();
        public bool VcpSettingsVisible => !ValUEEnv.Edition.IsAPhy();
        public bool Hif1SettingsVisible => !ValUEEnv.Edition.IsAPhy();

        #endregion

        public abstract void Accept(ViewModelVisitor visitor);
    }
}
