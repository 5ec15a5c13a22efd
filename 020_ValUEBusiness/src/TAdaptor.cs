/*
 * Presents one logical adaptor of a TGroup as a session endpoint. The ISessionPartner members
 * derive the MAC, group id, side, family, HDMI direction and a display name from the owning group,
 * its chip and that chip's unit. The public methods use the same values to test whether an
 * existing session involves this adaptor and whether two adaptors may be paired.
 */
using Privito.Abstractions;
using Privito.Discovering;
using Privito.Communication;
using System;
using System.Text;
using System.Linq;
using ValUE.Common.Settings; // ValUESettings

namespace ValUE.Business
{
    public class TAdaptor : ISessionPartner
    {
        public TGroup TGroup { get; }
        public TAdaptorType Type { get; }

        public TAdaptor(TGroup group, TAdaptorType type)
        {
            TGroup = group;
            Type = type;
        }

        MacAddress ISessionPartner.Mac
        {
            get
            {
                // MAC resolution order: with no network the result is MacAddress.Empty; in the
                // network's special case it is the network's DdmMac; otherwise the unit address
                // must be a VcpNetworkAddress, or this getter throws, and that exception also
                // escapes from IsSessionPartner, CanCreateSessionWith and IsSame.
                var network = TGroup.Chip.Unit.Network;
                if (network == null)
                    return MacAddress.Empty;

                if (network.IsLocalRx6RemoteTx7SpecialCase)
                    return network.DdmMac;

                var address = TGroup.Chip.Unit.Address as VcpNetworkAddress;
                if (address != null)
                    return address.Mac;

                throw new Exception("Incorrect address type");
            }
        }

        ushort ISessionPartner.TGroup => TGroup.Id;

        ChipSide ISessionPartner.Side => TGroup.Chip.Side;

        TAdaptorType ISessionPartner.TAdaptor => Type;

        ChipFamily ISessionPartner.ChipFamily => TGroup.Chip.Family;

        ChipGender ISessionPartner.Gender => TGroup.Chip.Gender;

        TAdaptorDirection ISessionPartner.HdmiType
        {
            get
            {
                // Only LogHdmi adaptors get a family-specific answer. On chips with sides, Lt maps
                // group 0x804A to Tx and 0x8049 to Rx, while other families map side A to Tx and
                // side B to Rx; anything else is None. Unsided Vs3K chips use the TGroupIds input
                // and output lists. Every remaining case falls back to Type.GetDirection().
                if (Type == TAdaptorType.LogHdmi)
                    if (TGroup.Chip.Family.HasSides())
                        if (TGroup.Chip.Family == ChipFamily.Lt)
                            if (TGroup.Id == 0x804A)
                                return TAdaptorDirection.Tx;
                            else if (TGroup.Id == 0x8049)
                                return TAdaptorDirection.Rx;
                            else
                                return TAdaptorDirection.None;
                        else
                            switch (TGroup.Chip.Side)
                            {
                                case ChipSide.A:
                                    return TAdaptorDirection.Tx;
                                case ChipSide.B:
                                    return TAdaptorDirection.Rx;
                                default:
                                    return TAdaptorDirection.None;
                            }
                    else if (TGroup.Chip.Family == ChipFamily.Vs3K)
                    {
                        if (TGroupIds.Vs3kHdmiIns.Contains(TGroup.Id))
                            return TAdaptorDirection.Tx;
                        else if (TGroupIds.Vs3kHdmiOuts.Contains(TGroup.Id))
                            return TAdaptorDirection.Rx;
                        else
                            return TAdaptorDirection.None;
                    }

                return Type.GetDirection();
            }
        }

        string ISessionPartner.Name
        {
            get
            {
                // The suffix is built only for chips with sides: a side A LogHdmi adaptor gives
                // -[A]-Source, a side B Usb adaptor gives -[B]-Device, and unlisted types use Tx
                // or Rx.
                var sb = new StringBuilder();
                if (TGroup.Chip.Family.HasSides())
                {
                    sb.Append($"-[{TGroup.Chip.Side}]-");
                    switch (Type)
                    {
                        case TAdaptorType.LogHdmi:
                            sb.Append(TGroup.Chip.Side == ChipSide.A ? "Source" : "Sink");
                            break;
                        case TAdaptorType.Usb:
                            sb.Append(TGroup.Chip.Side == ChipSide.A ? "Host" : "Device");
                            break;
                        case TAdaptorType.LogControl:
                            sb.Append(TGroup.Chip.Side == ChipSide.A ? "Master" : "Slave");
                            break;
                        default:
                            sb.Append(TGroup.Chip.Side == ChipSide.A ? "Tx" : "Rx");
                            break;
                    }
                }

                var unit = TGroup.Chip.Unit;
                // The user description replaces UNIT{number} only when both settings are on and
                // the description is not blank, the same rule Unit.Name applies.
                string unitName = ValUESettings.ShowUserDeviceDescriptionString && ValUESettings.ShowUserDeviceDescriptionStringAsDeviceName && !String.IsNullOrWhiteSpace(unit.UserDeviceDescriptionString)
                    ? unit.UserDeviceDescriptionString : $"UNIT{unit.Number}";

                var tAdaptorName = Type.GetDisplayingName()?? "";
                var partnerTGroupId = $"(0x{TGroup.Id:X})";

                // For Vs3K and Lt HDMI adaptors, the direction from HdmiType is appended to the
                // type name.
                if (TGroup.Chip.Family.In(ChipFamily.Vs3K, ChipFamily.Lt) && (Type == TAdaptorType.LogHdmi))
                    tAdaptorName = $"{tAdaptorName} {((ISessionPartner)this).HdmiType}";

                // Result shape is UNIT2-{chip id}-{type name}(0x804A)-[A]-Source: unit, chip id,
                // type name, hex group id, then the side suffix.
                return $"{unitName}-{TGroup.Chip.UnitChipId}-{tAdaptorName}{partnerTGroupId}{sb}";
            }
        }

        public bool IsSessionPartner(Session session)
        {
            ISessionPartner p = this;

            // Each test may match either end of the session independently, and this type is
            // compared with the partner type of the session's adaptors.
            if (session.Mac1 == p.Mac || session.Mac2 == p.Mac)
                if (session.TGroup1 == p.TGroup || session.TGroup2 == p.TGroup)
                    if (session.TAdaptor1.GetPartnerType() == p.TAdaptor || session.TAdaptor2.GetPartnerType() == p.TAdaptor)
                        return true;

            return false;
        }

        public bool CanCreateSessionWith(TAdaptor other)
        {
            ISessionPartner p = this;
            ISessionPartner partner = other;

            // Vs3K chips only need complementary types. Other chips also need different MACs,
            // unless the two share a MAC but differ in chip family.
            if (TGroup.Chip.Family == ChipFamily.Vs3K)
            {
                return Type == other.Type.GetPartnerType();
            }

            if (p.Mac == partner.Mac && p.ChipFamily != partner.ChipFamily)
            {
                return Type == other.Type.GetPartnerType();
            }

            return Type == other.Type.GetPartnerType() && p.Mac != partner.Mac;
        }

        public bool IsSame(TAdaptor other)
        {
            // Compares only the group id and adaptor type, ignoring the chip and the MAC.
            return TGroup.Id == other.TGroup.Id && Type == other.Type;
        }

        public bool IsSame(MacAddress mac, ushort id, TAdaptorType ta)
        {
            ISessionPartner p = this;

            // Also checks the resolved MAC, so this overload can throw wherever the Mac getter
            // does.
            return mac == p.Mac && id == p.TGroup && Type == ta;
        }

        public override string ToString()
        {
            return $"{Type.GetDisplayingName()}(0x{TGroup.Id:X})";
        }
    }
}
