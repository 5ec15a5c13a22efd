/*
 * Receive-side generator view model that applies and reloads the pattern, virtual channel and
 * full-HD flag through the manager's VpgRxConfiguration. Both overrides act only when GetConfig
 * returns that type.
 */
using System.Linq;
using Privito.Abstractions;
using ValUE.Business;

namespace ValUE.ViewModels
{
    public class VpgRxViewModel : VPGViewModel
    {
        private bool _isFullHD;
        
        public VpgRxViewModel(CsiPort port)
            : base(port)
        {
        }

        public bool IsFullHD
        {
            get => _isFullHD;
            set => SetProperty(ref _isFullHD, value);
        }

        public override void ApplyConfig()
        {
            if (_vpgManager.GetConfig() is VpgRxConfiguration cfg)
            {
                cfg.Pattern = CurrentPattern;
                // CurrentVC is dereferenced here; HasErrors keeps Apply disabled while it is null.
                cfg.VC = (byte?) CurrentVC.Id;
                cfg.IsFullHD = IsFullHD;

                _vpgManager.ApplyConfig(cfg);
            }
        }

        public override void RefreshConfig()
        {
            base.RefreshConfig();

            if (_vpgManager.GetConfig() is VpgRxConfiguration cfg)
            {
                // The properties are set on the UI thread; a VC id with no matching channel leaves
                // CurrentVC null.
                InvokeUI(() =>
                {
                    CurrentPattern = cfg.Pattern;
                    CurrentVC = VirtualChannels.FirstOrDefault(x => x.Id == cfg.VC);
                    IsFullHD = cfg.IsFullHD;
                });
            }
        }
    }
}
