/*
 * Holds a session between two partners as read from a SessionInfo record, with derived views for
 * display, comparison and direction. Type comes from the first adaptor alone. Direction is worked
 * out only when either partner is a VS3k chip, using the first partner's side and HDMI adaptor
 * direction. IsSame checks the fields that identify a session, and ToString renders type and IDs.
 */
using System;
using System.Collections.Generic;
using Privito.Abstractions;
using Privito.Common.Extensions;
using Privito.Communication;
using Privito.Discovering;

namespace ValUE.Business
{
    public class Session
    {
        public Session(SessionInfo info, ISessionPartner partner1, ISessionPartner partner2)
        {
            SID = info.SID;
            Partner1 = partner1;
            Mac1 = info.Mac1;
            TGroup1 = info.TGroup1;
            TAdaptor1 = info.TAdaptor1;
            Partner2 = partner2;
            Mac2 = info.Mac2;
            TGroup2 = info.TGroup2;
            TAdaptor2 = info.TAdaptor2;
            IsDuplicated = Convert.ToBoolean(info.IsDuplicated);
            DuplicatedSID = info.DuplicatedSID;
        }

        public byte SID { get; }
        public ISessionPartner Partner1 { get; }
        /// <summary>
        /// A partner may be null; its name then reads "N/A", and IsSame compares these names, so
        /// two sessions with missing partners match on this field.
        /// </summary>
        public string PartnerName1 => Partner1?.Name ?? "N/A";
        public MacAddress Mac1 { get; }
        public ushort TGroup1 { get; }
        public TAdaptorType TAdaptor1 { get; }

        public ISessionPartner Partner2 { get; }
        public string PartnerName2 => Partner2?.Name ?? "N/A";
        public MacAddress Mac2 { get; }
        public ushort TGroup2 { get; }
        public TAdaptorType TAdaptor2 { get; }

        public bool IsDuplicated { get; set; }
        public byte DuplicatedSID { get; set; }

        public SessionType Type => TAdaptor1.GetSessionType();

        public SessionDirection Direction
        {
            get
            {
                if (Partner1.ChipFamily == ChipFamily.VS3k || Partner2.ChipFamily == ChipFamily.VS3k)
                {
                    // The same MAC and the same chip family on both partners make the session a
                    // drop.
                    if (Partner1.Mac == Partner2.Mac && Partner2.ChipFamily == Partner1.ChipFamily)
                    {
                        return SessionDirection.Drop;
                    }
                    // The side comes from Side for families that have sides, otherwise from
                    // Gender; only HDMI adaptors contribute HdmiType, and others use the enum's
                    // default value.
                    var side = Partner1.ChipFamily.HasSides() ? Partner1.Side : Partner1.Gender.ToChipSide();
                    var direction = Partner1.TAdaptor == TAdaptorType.Hdmi ? Partner1.HdmiType : default(TAdaptorDirection);
                    var cases = new List<(ChipSide, TAdaptorDirection, SessionDirection)>()
                    {
                        (ChipSide.Left, TAdaptorDirection.LeftDecoder, SessionDirection.Source),
                        (ChipSide.Left, TAdaptorDirection.RightDecoder, SessionDirection.Source),
                        (ChipSide.Left, TAdaptorDirection.Transparent, SessionDirection.End),
                        (ChipSide.Right, TAdaptorDirection.LeftDecoder, SessionDirection.End),
                        (ChipSide.Right, TAdaptorDirection.RightDecoder, SessionDirection.End),
                        (ChipSide.Right, TAdaptorDirection.Transparent, SessionDirection.Source),
                    };
                    // A lookup on (side, direction); example: side Right with HdmiType Transparent
                    // returns Source, and a pair not in the table falls through to Undefined.
                    foreach (var c in cases)
                    {
                        if (c.Item1 == side && c.Item2 == direction)
                        {
                            return c.Item3;
                        }
                    }
                }
                return SessionDirection.Undefined;
            }
        }

        public bool IsSame(Session other)
        {
            // MACs and TGroups are not compared, so sessions that differ only there count as the
            // same; null is never the same.
            return other != null
                && this.SID == other.SID
                && this.PartnerName1 == other.PartnerName1
                && this.PartnerName2 == other.PartnerName2
                && this.IsDuplicated == other.IsDuplicated
                && this.TAdaptor1 == other.TAdaptor1
                && this.TAdaptor2 == other.TAdaptor2
                && this.DuplicatedSID == other.DuplicatedSID;
        }

        public override string ToString()
        {
            // Example: type display name T, SID 3, duplicated with DuplicatedSID 5 gives "T: 3
            // [5]".
            var main = $"{Type.GetDisplayingName()}: {SID}";
            var additional = IsDuplicated ? $" [{DuplicatedSID}]" : string.Empty;
            return main + additional;
        }
    }
}
