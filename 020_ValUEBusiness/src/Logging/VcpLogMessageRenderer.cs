/*
 * Renders VCP request and response log messages for log4net. A Long format setting produces the
 * message's own ToString. Every other value produces a one-line short summary built by parsing the
 * frame payload as a HIF packet. The summary holds the command, the frame address, the leaf
 * address and name, the size and the data in hex. Leaf names and RnD-only field details come from
 * the public leaf database, which is filtered by the message's chip type.
 */
using System;
using Privito.Abstractions;
using Privito.Communication.Vcp;
using Privito.Leaves;
using ValUE.Business.Leaves;
using ValUE.Common;
using Privito.Common;
using Tools.Log4Net;
using Privito.Communication.Hif;
using ValUE.Common.Settings;

namespace ValUE.Business.Logging
{
    public class VcpLogMessageRenderer : Log4NetObjectRenderer
    {
        protected override string RenderObject(object obj)
        {
            if (obj is VcpRequestLogMessage request)
            {
                // The format setting is read on every call, and any value other than Long falls
                // back to the short form.
                return ValUESettings.VcpLogFormat != VcpLogFormat.Long ? FormatShortRequest(request) : FormatLongRequest(request);
            }

            if (obj is VcpResponseLogMessage response)
            {
                return ValUESettings.VcpLogFormat != VcpLogFormat.Long ? FormatShortResponse(response) : FormatLongResponse(response);
            }

            // Objects that are neither a VCP request nor a VCP response yield null.
            return null;
        }

        private string FormatShortRequest(VcpLogMessage message)
        {
            var packet = new HifPacket(message.Frame.Payload.Bytes);
            // A missing chip type is replaced with default(ChipType). The lookup returns a
            // definition only when the chip type is not ChipType.None.
            var leaf = FindLeafDefinition((LeafAddress)packet.LeafAddress, message.ChipType ?? default);
            var leafName = FormatLeaf((LeafAddress)packet.LeafAddress, leaf);
            // Leaf data is shown only for Write commands and parameter data only for Set commands;
            // all other commands show neither.
            var data = packet.CommandType == HifCommandType.Write ? $" Data {HexString.ToHex(packet.LeafData, "")}." : string.Empty;
            var parameter = packet.CommandType == HifCommandType.Set ? $" Parameter {HexString.ToHex(packet.ParameterData, "")}." : string.Empty;

            return $"VCP{FormatCommand(packet)} Request.  Address {message.Frame.Header.Address}. Leaf {leafName}. Size {packet.LeafSize}.{data}{parameter}";
        }

        /// <summary>
        /// A response frame with zero TLVs has no packet to parse, so it is reported with blank
        /// padding where the command would be and without a leaf.
        /// </summary>
        private string FormatShortResponse(VcpLogMessage message)
        {
            if (message.Frame.Header.TlvCount == 0)
            {
                return $"VCP     Response. Address {message.Frame.Header.Address}. No TLV.";
            }

            var packet = new HifPacket(message.Frame.Payload.Bytes);
            var leaf = FindLeafDefinition((LeafAddress)packet.LeafAddress, message.ChipType ?? default);
            var leafName = FormatLeaf((LeafAddress)packet.LeafAddress, leaf);
            var data = FormatData(leaf, packet.LeafData);

            // The size here is the actual length of the returned leaf data, whereas a request
            // shows the leaf size field from the packet.
            return $"VCP{FormatCommand(packet)} Response. Address {message.Frame.Header.Address}. Leaf {leafName}. Size {packet.LeafData.Length}. {data}";
        }

        /// <summary>
        /// Without a known chip the leaf cannot be resolved, so callers fall back to the bare
        /// address text.
        /// </summary>
        private LeafDefinition FindLeafDefinition(LeafAddress address, ChipType chip)
        {
            if (chip != ChipType.None)
            {
                var filter = new LeafFilter(chip);
                return LeafDatabases.Public.FindLeaf(address, filter);
            }

            return null;
        }

        private string FormatCommand(HifPacket packet)
        {
            // The upper-case command name is left-aligned and padded to at least four characters
            // so the columns line up. For example, Set becomes "SET " and Write stays "WRITE".
            return $"{packet.CommandType.ToString().ToUpper(),-4}";
        }

        private string FormatLongRequest(VcpLogMessage message)
        {
            return message.ToString();
        }

        private string FormatLongResponse(VcpLogMessage message)
        {
            return message.ToString();
        }

        /// <summary>
        /// A resolved definition supplies the full name. VersionID gets a fixed label when no
        /// definition is found, and any other address is printed alone.
        /// </summary>
        private string FormatLeaf(LeafAddress address, LeafDefinition def)
        {
            if (def != null)
            {
                return $"{address} {def.FullName}";
            }

            if (address == LeafAddress.VersionID)
            {
                return $"{address} VersionID";
            }

            return address.ToString();
        }

        /// <summary>
        /// The hex dump is always included, while decoded field details are added only in the RnD
        /// edition and only for leaves that define fields.
        /// </summary>
        private string FormatData(LeafDefinition leaf, byte[] data)
        {
            var text = string.Empty;
            if (ValUEEnv.Edition.IsRnD())
            {
                if (leaf != null && leaf.HasFields)
                {
                    text = $" Details {leaf.Data.Fields.FormatValue(data)}.";
                }
            }

            return $"Data {HexString.ToHex(data, "")}.{text}";
        }
    }
}
