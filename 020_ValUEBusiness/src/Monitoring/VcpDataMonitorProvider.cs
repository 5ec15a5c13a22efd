/*
 * Reads HIF leaves and link values for a chip through a HifApi built on the chip's active
 * transport. The read methods catch device errors, log them with LogGetLeafFailed and return a
 * default such as null or the enum's zero value. The generic Read overloads form two families,
 * each ending in one method: plain leaf reads through Api.Get, and parameterized reads through
 * Api.GetP with a byte array. ReadIf reads only when its condition holds.
 */
using System;
using Privito.Abstractions;
using Privito.Communication.Hif;
using Privito.Discovering.Hif;
using Privito.Helpers;
using ValUE.Business.Hif;

namespace ValUE.Business.Monitoring
{
    public class VcpDataMonitorProvider : DataMonitorProvider
    {
        public Chip Chip { get; }

        public HifApi Api { get; }

        public VcpDataMonitorProvider(Chip chip)
        {
            Chip = chip;
            Api = new HifApi(chip.ActiveTransport);
        }

        /// <summary>
        /// Reads the PAM mode of the chip passed in; an error returns the enum default.
        /// </summary>
        public PamMode ReadPam(Chip chip)
        {
            try
            {
                return Api.GetPam(chip);
            }
            catch (Exception ex)
            {
                LogGetLeafFailed(Chip, ex);
                return default;
            }
        }

        public OperationMode ReadOperationMode()
        {
            try
            {
                // Passes both Chip and its local chip to the API.
                return Api.GetOperationMode(Chip, Chip.LocalChip);
            }
            catch (Exception ex)
            {
                LogGetLeafFailed(Chip, ex);
                return default;
            }
        }

        public OperationMode ReadOperationModeDanSpecialCase(OperationMode prev)
        {
            try
            {
                // The previous mode goes to the API with the local chip; an error returns the enum
                // default, not prev.
                return Api.GetOperationModeDanSpecialCase(Chip, Chip.LocalChip, prev);
            }
            catch (Exception ex)
            {
                LogGetLeafFailed(Chip, ex);
                return default;
            }
        }

        public float? ReadCableLength()
        {
            try
            {
                // Cable length is read for Chip together with its HDBT partner, and an error gives
                // null.
                return Api.GetCableLength(Chip, Chip.HdbtPartner);
            }
            catch (Exception ex)
            {
                LogGetLeafFailed(Chip, ex);
                return default;
            }
        }

        public LinkStatus? ReadLinkStatus()
        {
            // Stays null when the read throws, so null means unknown rather than down.
            LinkStatus? linkStatus = default;

            try
            {
                // With no network, a null local chip is passed to HasLink; any exception that
                // results is caught and logged.
                var localChip = Chip.Unit.Network?.GetLocalChip();
                linkStatus = Api.HasLink(localChip) ? LinkStatus.Up : LinkStatus.Down;
            }
            catch (Exception ex)
            {
                LogGetLeafFailed(Chip, ex);
            }

            return linkStatus;
        }

        public TResult Read<TResult, TLeaf>(Func<TLeaf, TResult> converter)
            where TLeaf : Leaf, new()
        {
            return Read(Chip, converter, default);
        }

        public TResult Read<TResult, TLeaf>(Func<TLeaf, TResult> converter, TResult @default)
            where TLeaf : Leaf, new()
        {
            return Read(Chip, converter, @default);
        }

        public TResult Read<TResult, TLeaf>(Chip chip, Func<TLeaf, TResult> converter)
            where TLeaf : Leaf, new()
        {
            return Read(chip, converter, default);
        }


        public TResult Read<TResult, TLeaf>(Chip chip, Func<TLeaf, TResult> converter, TResult @default)
            where TLeaf : Leaf, new()
        {
            // Only Api.Get is inside try, so converter exceptions propagate; a null leaf, from an
            // error or from the API, returns @default.
            TLeaf leaf = default;

            try
            {
                leaf = Api.Get<TLeaf>(chip, false);
            }
            catch (Exception ex)
            {
                LogGetLeafFailed(chip, ex);
            }

            if (leaf == null)
                return @default;

            return converter(leaf);
        }

        public TResult ReadIf<TResult, TLeaf>(bool condition, Func<TLeaf, TResult> converter)
            where TLeaf : Leaf, new()
        {
            return ReadIf(condition, converter, default);
        }

        public TResult ReadIf<TResult, TLeaf>(bool condition, Func<TLeaf, TResult> converter, TResult @default)
            where TLeaf : Leaf, new()
        {
            // Reads only from the provider's Chip; neither ReadIf overload takes another chip.
            if (condition)
                return Read(converter, @default);
            return @default;
        }

        public TResult Read<TResult, TLeaf>(byte[] parameter, Func<TLeaf, TResult> converter)
            where TLeaf : Leaf, new()
        {
            return Read(Chip, parameter, converter, default);
        }

        public TResult Read<TResult, TLeaf>(byte[] parameter, Func<TLeaf, TResult> converter, TResult @default)
            where TLeaf : Leaf, new()
        {
            return Read(Chip, parameter, converter, @default);
        }

        public TResult Read<TResult, TLeaf>(Chip chip, byte[] parameter, Func<TLeaf, TResult> converter, TResult @default)
            where TLeaf : Leaf, new()
        {
            TLeaf leaf = default;

            try
            {
                // The parameter bytes go to GetP, then the request is bound to chip and run with
                // false, the same flag the plain reads pass.
                leaf = Api.GetP<TLeaf>(parameter).On(chip).Execute(false);
            }
            catch (Exception ex)
            {
                LogGetLeafFailed(chip, ex);
            }

            if (leaf == null)
                return @default;

            return converter(leaf);
        }
    }
}
