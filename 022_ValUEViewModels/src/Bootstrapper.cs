using Privito.Common.Notifying;
using Privito.Common.PubSubEvents;
using Privito.Common.Threading;
using Privito.Communication.APhy;
using Privito.Discovering;
using Tools.Common.Settings;
using ValUE.Business;
using ValUE.Common;
using ValUE.Common.Settings;

namespace ValUE.ViewModels
{
    /// <summary>
    /// ValUE's start-up wiring outside WPF: the App calls Init with its GUI seams before it creates
    /// any view model, and Exit when it closes.
    /// </summary>
    public static class Bootstrapper
    {
        private static NonoverlayTimer _discoveryTimer;

        public static void Init(IGuiFramework guiFramework, IDialogBox dialogBox)
        {
            GuiFramework.Configure(guiFramework);
            DialogBox.Configure(dialogBox);
            EventAggregator.Configure(new DefaultEventAggregator());

            SettingManager.Configure(ValUESettings.Instance);
            ValUESettings.Load();

            // The APhy SDK is only started on Windows and Linux ARM.
            if (ValUEEnv.IsWin || ValUEEnv.IsLinuxArm)
            {
                APhySdk.Init();
            }

            TreeViewModel.InitAction = FillTree;

            // The first cycle runs at once, then one every DiscoveryInterval ms.
            _discoveryTimer = new NonoverlayTimer(DiscoverAll, ValUESettings.DiscoveryInterval);
            _discoveryTimer.Start();
        }

        public static void Exit()
        {
            _discoveryTimer?.Stop();
            ValUESettings.Save();
        }

        private static void DiscoverAll()
        {
            foreach (var container in Host.Instance.PortContainers)
            {
                Discovery.StartCycleAsync(container);
            }
            // An interval applied in the options counts from the next cycle on.
            _discoveryTimer.Interval = ValUESettings.DiscoveryInterval;
        }

        /// <summary>
        /// One node per port, with its units and their chips below it.
        /// </summary>
        private static void FillTree(TreeViewModel tree)
        {
            foreach (var port in Host.Instance.Ports)
            {
                var portNode = new TreeNodeViewModel(port, port.Name);
                foreach (var unit in port.Units)
                {
                    var unitNode = new TreeNodeViewModel(unit, unit.Name);
                    foreach (var chip in unit.Chips)
                    {
                        unitNode.Children.Add(new ChipNodeViewModel(chip));
                    }
                    portNode.Children.Add(unitNode);
                }
                tree.Nodes.Add(portNode);
            }
        }
    }
}
