/*
 * Lists, creates and ends media sessions between transport adaptors on a discovered network,
 * choosing one of two paths by the local chip's firmware family. Supported families either ask the
 * network manager unit at the network's DDM address for its session table over the HIF API, or
 * build sessions from the device tree's TGroup partner links. Both paths turn raw SessionInfo
 * records into Session objects by finding matching adaptors in the tree. Creating and ending
 * sessions always writes a leaf to the DDM address, so that address and the port's active
 * transport must be set first.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Privito.Common;
using Privito.Abstractions;
using Privito.Regs;
using Privito.Communication;
using Privito.Communication.Hif;
using Privito.DeviceTree;
using Privito.Discovering;
using Privito.Discovering.Hif;
using Privito.Helpers;

using ValUE.Common.Logging;

namespace ValUE.Business
{
    public class SessionManager
    {
        public Network Network { get; }

        public SessionManager(Network network)
        {
            Network = network;
        }

        public string PortName => Network.Port?.Name ?? string.Empty;

        /// <summary>
        /// Resolved on every read, so it follows any change of the network's local chip; a missing
        /// chip or firmware falls back to the enum's default value.
        /// </summary>
        private Chip LocalChip => Network.GetLocalChip();

        private ChipFamily LocalFamily => LocalChip?.Firmware?.Family ?? default(ChipFamily);

        private IFirmware DdmFirmware
        {
            get
            {
                // SingleOrDefault throws if more than one unit on the port has the DDM address,
                // and a missing unit raises the plain exception below, so every caller that needs
                // the DDM firmware fails before sending anything.
                var ddm = Network.Port.Units.SingleOrDefault(u => u.Address == Network.DdmAddress);
                return ddm != null ? ddm.Dm.Firmware : throw new Exception("Could not find network manager");
            }
        }

        public bool SessionsSupported() => SessionsSupportedDynamic() || SessionsSupportedStatic();

        public bool SessionsSupportedDynamic() => LocalFamily.In(ChipFamily.Va41xx, ChipFamily.Sx41xx);

        private bool SessionsSupportedStatic() => LocalFamily == ChipFamily.Va764x || LocalFamily.IsVa60xx();

        public bool SessionsEnabled() => SessionsEnabledDynamic() || SessionsEnabledStatic();

        /// <summary>
        /// Needs a known DDM address, and if any Va7000 chip is present at least one of them must
        /// have TGroups. For example, a Va41xx local chip with one Va7000 that has no TGroups gives
        /// false.
        /// </summary>
        public bool SessionsEnabledDynamic() => SessionsSupportedDynamic() && Network.DdmAddress != null
                                                    && (!Network.Chips.Any(x => x.Family == ChipFamily.Va7000) 
                                                        || Network.Chips.Any(x => x.Family == ChipFamily.Va7000 && Enumerable.Any<TGroup>(x.TGroups)));

        public bool SessionsEnabledStatic() => SessionsSupportedStatic();

        /// <summary>
        /// The static check comes first, so a family that matched both checks would take the
        /// device-tree path.
        /// </summary>
        public List<Session> GetSessions()
        {
            if (SessionsSupportedStatic())
            {
                return GetStaticSessions();
            }
            return GetDynamicSessions();
        }

        private List<Session> GetDynamicSessions()
        {
            var hif = new HifApi(Network.Port.ActiveTransport);
            var ddm = new ChipInfo { Address = Network.DdmAddress, Firmware = DdmFirmware };
            SessionsLeaf data;
            // Sx41xx firmware at version 5.4.0 or later is read through the parameterised GetP
            // call with a four-byte argument; every other DDM uses the plain Get.
            if (ddm.Firmware.Family == ChipFamily.Sx41xx && ddm.Firmware.Version.IsGE(5, 4, 0))
#pragma warning disable CS0618
                data = hif.GetP<SessionsLeaf>(ddm, new byte[] { 0xFF, 0xFF, 0xFF, 0xFF });
#pragma warning restore CS0618
            else
                data = hif.Get<SessionsLeaf>(ddm);
            return MakeSessions(data.Sessions);
        }

        /// <summary>
        /// A partner that cannot be found in the device tree is passed to Session as null, so a
        /// session can have one or both partners missing.
        /// </summary>
        private List<Session> MakeSessions(IEnumerable<SessionInfo> data)
        {
            var sessions = new List<Session>();
            foreach (var item in data)
            {
                var partner1 = FindPartner(item.Mac1, item.TGroup1, item.TAdaptor1);
                var partner2 = FindPartner(item.Mac2, item.TGroup2, item.TAdaptor2);
                var session = new Session(item, partner1, partner2);
                sessions.Add(session);
            }
            return sessions;
        }

        private List<Session> GetStaticSessions()
        {
            var sessions = new List<Session>();
            // Star networks get no static sessions.
            if (Network.Topology == TopologyType.Star)
            {
                return sessions;
            }
            var infos = new List<SessionInfo>();
            IEnumerable<TGroup> allTGroups = Network.Units.SelectMany(x => x.Chips).SelectMany(x => x.TGroups);
            // The SID grows only when a session is kept, so kept sessions are numbered 0, 1, 2 in
            // discovery order with no gaps.
            byte sid = 0;
            foreach (var tg in allTGroups.Where(x => x.TAdaptors.Any()))
            {
                // The partner only counts if its TGroup id is listed as an external TGroup on one
                // of this chip's Va6k ports.
                var toReachableTargetTGroups = tg.Chip.Ports.OfType<Va6kChipPort>().SelectMany(x => x.ExternalTGroups);
                var targetTG = allTGroups.FirstOrDefault(x => x.Id == tg.PartnerTGroupId);
                if (targetTG == null)
                {
                    Logs.Get(PortName).Warn($"Unable to find partner TGroup with ID=0x{tg.PartnerTGroupId:X2}.");
                    continue;
                }
                var info = new SessionInfo(tg.TAdaptorBitmap.Types.First(), ((VcpNetworkAddress)tg.Chip.Address).Mac, tg.Id, ((VcpNetworkAddress)targetTG.Chip.Address).Mac, targetTG.Id) { SID = sid };
                // Pairs are compared by TGroup id in either order, so mirror links keep only the
                // first. For example, TGroup 1 pointing to 2 and TGroup 2 pointing to 1 give one
                // session with SID 0.
                if (toReachableTargetTGroups.Any(x => x == targetTG.Id) && !infos.Any(x => x.TGroup1 == info.TGroup1 && x.TGroup2 == info.TGroup2
                                                                                        || x.TGroup2 == info.TGroup1 && x.TGroup1 == info.TGroup2))
                {
                    infos.Add(info);
                    sid++;
                }
            }
            sessions = MakeSessions(infos);
            return sessions;
        }

        /// <summary>
        /// Chips of families without sides are included whatever side is asked for; each adaptor of
        /// the requested type becomes a candidate partner.
        /// </summary>
        public List<ISessionPartner> GetSessionPartners(ChipSide side, TAdaptorType type)
        {
            var partners = new List<ISessionPartner>();
            foreach (var unit in Network.Units)
            {
                foreach (var chip in unit.Chips.Where(x => x.Side == side || !x.Family.HasSides()))
                {
                    foreach (var tg in chip.TGroups)
                    {
                        foreach (var ta in tg.TAdaptors)
                        {
                            if (ta.Type == type)
                            {
                                partners.Add(ta);
                            }
                        }
                    }
                }
            }
            return partners;
        }

        public void SubmitSession(ISessionPartner partner1, ISessionPartner partner2)
        {
            SessionCreateLeaf leaf;

            // When an HDMI input is paired with an HDMI output, the output partner is put first;
            // all other pairs keep the caller's order.
            if (partner1.TAdaptor == TAdaptorType.Hdmi && partner1.HdmiType == TAdaptorDirection.In &&
                partner2.TAdaptor == TAdaptorType.Hdmi && partner2.HdmiType == TAdaptorDirection.Out)
            {
                leaf = new SessionCreateLeaf(partner2, partner1, DdmFirmware);
            }
            else
            {
                leaf = new SessionCreateLeaf(partner1, partner2, DdmFirmware);
            }

            var hif = new HifApi(Network.Port.ActiveTransport);
            // Unlike the read path, only the address is filled in here; the firmware is given to
            // the create leaf instead.
            var ddm = new ChipInfo { Address = Network.DdmAddress };
#pragma warning disable CS0618
            hif.Set(ddm, leaf);
#pragma warning restore CS0618
        }

        public void TerminateSession(byte sid)
        {
            var hif = new HifApi(Network.Port.ActiveTransport);
            var ddm = new ChipInfo { Address = Network.DdmAddress };
            var leaf = new SessionTerminateLeaf(sid);
#pragma warning disable CS0618
            hif.Set(ddm, leaf);
#pragma warning restore CS0618
        }

        /// <summary>
        /// Sends a different leaf that also names the partner's MAC and TPG along with the SID.
        /// </summary>
        public void TerminateSession(MacAddress partnerMac, ushort partnerTpg, byte sid)
        {
            var hif = new HifApi(Network.Port.ActiveTransport);
            var ddm = new ChipInfo { Address = Network.DdmAddress };
            var leaf = new SessionTerminateDemoLeaf(partnerMac, partnerTpg, sid);
#pragma warning disable CS0618
            hif.Set(ddm, leaf);
#pragma warning restore CS0618
        }

        /// <summary>
        /// Linear scan over every adaptor in the tree; the first with the same MAC, TGroup and
        /// adaptor type wins, otherwise null.
        /// </summary>
        private ISessionPartner FindPartner(MacAddress mac, ushort group, TAdaptorType adaptor)
        {
            foreach (ISessionPartner partner in Network.Units.SelectMany(x => x.Chips).SelectMany(x => x.TGroups).SelectMany(x => x.TAdaptors).Cast<ISessionPartner>())
            {
                if (partner.Mac == mac && partner.TGroup == group && partner.TAdaptor == adaptor)
                {
                    return partner;
                }
            }
            return null;
        }
    }
}
