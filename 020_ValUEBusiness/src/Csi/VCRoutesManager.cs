/*
 * Keeps an in-memory table of virtual channel routes into one CSI port and syncs it with the
 * chip's VC mappings. InitMappings must run first: it builds the Sources and Targets catalogues
 * and one route per source port and target VC. Refresh overwrites each route's source from the
 * mappings read from hardware, ApplyRoute edits one route in memory, and WriteAllRoutes turns the
 * table into one mapping per target VC and writes it. Failures in Refresh and WriteAllRoutes are
 * logged and swallowed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ValUE.Common.Logging;
using Privito.Abstractions;
using Privito.Communication.APhy;

namespace ValUE.Business.Csi
{
    public class VCRoutesManager
    {
        public List<VCRoute> Routes { get; private set; }
        private CsiApi _api;
        private CsiPort _csiPort;

        public VCRoutesManager(CsiPort csiPort)
        {
            _csiPort = csiPort;
            Routes = new List<VCRoute>();
        }

        /// <summary>
        /// Created on first access, so the CsiApi captures the port side and active transport as
        /// they are at that moment.
        /// </summary>
        public CsiApi Api
        {
            get
            {
                if (_api == null) _api = new CsiApi(_csiPort);
                return _api;
            }
        }

        public IEnumerable<VCRoute> Refresh()
        {
            try
            {
                var mappings = Api.ReadMappings().ToList();

                // Every route first falls back to its port's Id-less source entry, so routes
                // absent from the hardware read end up disabled rather than keeping stale
                // channels.
                Routes.ForEach(x =>
                {
                    x.Src = Sources.FirstOrDefault(src => src.Port == x.Src.Port && !src.Id.HasValue);
                });

                foreach (var mapping in mappings)
                {
                    // A mapping matches the route whose source port has the same VCMappingsPortId
                    // and whose target Id equals newVc; the route then takes the source on that
                    // port with Id originalVc. Example: inputPort of port B, originalVc 5, newVc 3
                    // sets the route (B, 3) to source B:5.
                    var item = Routes.FirstOrDefault(x => x.Src.Port.VCMappingsPortId == mapping.inputPort && x.Target.Id == mapping.newVc);
                    if (item != null)
                    {
                        item.Src = Sources.FirstOrDefault(x => x.Port.VCMappingsPortId == mapping.inputPort && x.Id == mapping.originalVc);
                    }
                }

                return Routes;
            }
            catch (Exception ex)
            {
                Logs.Get(_csiPort.ChipPortName).Warn("Failed To Read VC Mappings", ex);
                return Enumerable.Empty<VCRoute>();
            }
        }

        public void InitMappings()
        {
            Routes.Clear();

            //We include PhyChip's upstream ports, plus the Rx side CSI Ports.
            IEnumerable<ChipPort> sourceChipPorts = _csiPort.Chip.Ports
                .Where(x => x.Type == LinkType.PhyChipUp)
                .Concat(_csiPort.Chip.CsiPorts.Where(x => x.Side == PortSide.RxSide).OfType<ChipPort>())
                ;

            // Each source port contributes 17 entries: the DisabledWithPort entry followed by
            // channels with Ids 0 to 15. Two source ports thus give 34 Sources and, below, 32
            // routes.
            Sources = sourceChipPorts.SelectMany(p => new VirtualChannel[] { VirtualChannel.DisabledWithPort(p) }.Concat(Enumerable.Range(0, 16).Select(x => new VirtualChannel(p) { Id = x }))).ToList();
            Targets = Enumerable.Range(0, 16).Select(x => new VirtualChannel(_csiPort) { Id = x }).ToList();

            foreach (var p in sourceChipPorts)
            {
                for (int i = 0; i < 16; i++)
                {
                    // Only the DisabledWithPort entry can lack an Id, so every new route starts
                    // disabled on its port.
                    var source = Sources.FirstOrDefault(x => x.Port == p && !x.Id.HasValue);
                    var target = Targets.FirstOrDefault(x => x.Port == _csiPort && x.Id == i);


                    Routes.Add(new VCRoute
                    {
                        Src = source,
                        Target = target,
                    });
                }
            }
        }

        public IEnumerable<IVCPartner> Sources { get; private set; }
        public IEnumerable<IVCPartner> Targets { get; private set; }

        public void WriteAllRoutes()
        {
            try
            {
                if (_csiPort.Side == PortSide.RxSide) return;

                var mapping = new List<CsiVcRoutingInfo>();
                // Routes from different source ports share a target Id, so grouping yields one
                // mapping per target VC.
                var routes = Routes.GroupBy(x => x.Target.Id);

                foreach (var item in routes)
                {
                    // The first route in the group with an Id-bearing source wins, in the order
                    // InitMappings added ports: PhyChipUp ports before Rx CSI ports. A group with
                    // none is written as a disabled entry with originalVc 0.
                    var existing = item.FirstOrDefault(x => x.Src.Id.HasValue);

                    CsiVcRoutingInfo info = default(CsiVcRoutingInfo);
                    if (existing == null)
                    {
                        info = new CsiVcRoutingInfo
                        {
                            inputPort = VirtualChannel.Disabled.Port.VCMappingsPortId,
                            originalVc = (byte)0,
                            newVc = (byte)(item.Key.Value),
                        };
                    }
                    else
                    {
                        info = new CsiVcRoutingInfo
                        {
                            inputPort = existing.Src.Port.VCMappingsPortId,
                            originalVc = (byte)(existing.Src.Id.Value),
                            newVc = (byte)existing.Target.Id.Value,
                        };
                    }

                    mapping.Add(info);
                }

                // The mapping write sits between the Configuration and Running states; if the
                // write throws, Running is not applied and the exception is only logged.
                _csiPort.ApplyState(CsiStateEnum.Configuration);
                Api.WriteMapping(mapping);
                _csiPort.ApplyState(CsiStateEnum.Running);
            }
            catch (Exception ex)
            {
                Logs.Get(_csiPort.ChipPortName).Warn("Failed to Apply VC Mappings", ex);
            }
        }

        /// <summary>
        /// Replaces the source of the route matching the source port and target Id; the change
        /// stays in memory until WriteAllRoutes, and nothing happens if no route matches.
        /// </summary>
        public void ApplyRoute(VirtualChannel sourceChannel, VirtualChannel targetChannel)
        {
            var item = Routes.FirstOrDefault(x => x.Src.Port == sourceChannel.Port && x.Target.Id == targetChannel.Id);
            if (item != null)
            {
                item.Src = sourceChannel;
            }
        }
    }
}
