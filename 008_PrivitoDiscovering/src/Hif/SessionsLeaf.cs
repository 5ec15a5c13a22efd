/*
 * Lists sessions: Data starts with a count byte followed by fixed-size session blocks. Both the
 * default size and the block layout depend on Firmware, so Firmware must be set before either is
 * used. ValidationError checks that Data holds the announced number of blocks before Sessions
 * parses them. The block length is measured by parsing a dummy block, not stored.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Privito.Abstractions;
using Privito.Common.Bytes;
using Privito.Communication;
using Privito.Leaves;

namespace Privito.Discovering.Hif
{
    public class SessionsLeaf : Leaf
    {
        public SessionsLeaf()
            : base((LeafAddress)LeafAddresses.Sessions)
        {
        }

        protected override UInt16 DefaultSize
        {
            get
            {
                // Spiderman from 5.4.0 on gets 1280 bytes; every other case gets 1000.
                if (Firmware.Family == ChipFamily.Spiderman)
                {
                    if (Firmware.Version.IsGE(5, 4, 0))
                    {
                        return 1280;
                    }
                }

                return 1000;
            }
        }

        protected override bool IsDynamicSize { get { return true; } }

        protected override bool IsFirmwareSpecific
        {
            get
            {
                return true;
            }
        }

        public override string ValidationError
        {
            get
            {
                var validationError = base.ValidationError;

                if (validationError != null)
                {
                    return validationError;
                }

                // Extended blocks take 1+6+2+4+6+2+4+1+1+12 = 39 bytes and short ones 25, so 3
                // extended sessions need 3 * 39 + 1 = 118 bytes.
                var noOfSessions = Data[0];
                var blockLength = DetectSessionBlockLength();
                var expectedLength = noOfSessions * blockLength + 1;

                if (expectedLength > Data.Length)
                {
                    return string.Format("Data size is {0} but expected {1} ({2} sessions {3} bytes each + 1 byte)",
                        Data.Length, expectedLength, noOfSessions, blockLength);
                }

                return null;
            }
        }

        public List<SessionInfo> Sessions
        {
            get
            {
                CheckIsValid();

                return ParseSessions();
            }
        }

        private List<SessionInfo> ParseSessions()
        {
            var list = new List<SessionInfo>();
            var reader = new ByteReader(Data);
            var noOfSessions = reader.ReadByte();

            for (var i = 0; i < noOfSessions; ++i)
            {
                var newSession = ParseSession(reader);
                list.Add(newSession);
            }

            return list;
        }

        private bool IsExtended()
        {
            if (Firmware.Family == ChipFamily.Mustang && Firmware.Version < FirmwareVersion.FW_6_0_10)
            {
                return false;
            }

            return true;
        }

        private SessionInfo ParseSession(ByteReader reader)
        {
            // Initializers run in written order against the shared reader, so this order must
            // match the wire order. Older Mustang firmware yields MacAddress.Empty and one-byte
            // TGroups.
            var sessionInfo = new SessionInfo
            {
                SID = reader.ReadByte(),
                Mac1 = IsExtended() ? new MacAddress(reader.ReadBytes(6)) : MacAddress.Empty,
                TGroup1 = IsExtended() ? reader.ReadUInt16() : reader.ReadByte(),
                TAdaptor1 = ParseTAdaptor(reader),
                Mac2 = IsExtended() ? new MacAddress(reader.ReadBytes(6)) : MacAddress.Empty,
                TGroup2 = IsExtended() ? reader.ReadUInt16() : reader.ReadByte(),
                TAdaptor2 = ParseTAdaptor(reader),
                IsDuplicated = reader.ReadByte(),
                DuplicatedSID = reader.ReadByte(),
                Throughput1 = reader.ReadUInt16(),
                BurstSize1 = reader.ReadUInt16(),
                Throughput2 = reader.ReadUInt16(),
                BurstSize2 = reader.ReadUInt16(),
                Throughput3 = reader.ReadUInt16(),
                BurstSize3 = reader.ReadUInt16()
            };

            return sessionInfo;
        }

        private TAdaptorType ParseTAdaptor(ByteReader reader)
        {
            var bitmap = new TAdaptorBitmap(Firmware, reader.ReadUInt32());

            // A bitmap with zero or several set types is reported as Unknown instead of throwing.
            if (bitmap.Types.Count() != 1)
			{
				return TAdaptorType.Unknown;
			}

            return bitmap.Types.Single();
        }

        private int DetectSessionBlockLength()
        {
            // Returns how many bytes ParseSession consumes, so the block size follows any layout
            // change there; 100 bytes cover both the 25- and the 39-byte layout.
            var reader = new ByteReader(new byte[100]);
            ParseSession(reader);
            return reader.BytesRead;
        }
    }
}
