/*
 * Decides whether a monitoring chart of a given type shows threshold lines for a chip. The
 * constructor maps each chart type to a rule method. HasThreshold looks up and calls that rule.
 * Several rules judge by the family of a resolved chip. The resolved chip is the HDBT partner when
 * the partner's family differs and the pairing appears in the compatibility table; otherwise it is
 * the chip itself.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Privito.Abstractions;

namespace ValUE.Business.Monitoring
{
    public class ThresholdVisibilityResolver
    {
        Chip chip;
        Chip partnerChip;

        /// <summary>
        /// The pairs are directional: the key must be the local chip's family and the value the
        /// partner's family.
        /// </summary>
        private readonly List<KeyValuePair<ChipFamily, ChipFamily>> chipFamilyCompatibilityTable =
            new List<KeyValuePair<ChipFamily, ChipFamily>>
            {
                new KeyValuePair<ChipFamily, ChipFamily>(ChipFamily.Vs3ss, ChipFamily.Vn7ss),
                new KeyValuePair<ChipFamily, ChipFamily>(ChipFamily.Vs3ss, ChipFamily.Vn7ts),
                new KeyValuePair<ChipFamily, ChipFamily>(ChipFamily.Vn7ss, ChipFamily.Vn7ts)
            };

		readonly Dictionary<ChartType, Func<bool>> chartTypeToHasThresholdActions;

        public ThresholdVisibilityResolver(Chip _chip)
        {
            chip = _chip;
            // The partner is captured once at construction, so later partner changes on the chip
            // are not seen.
            partnerChip = chip?.HdbtPartner;

			chartTypeToHasThresholdActions = new Dictionary<ChartType, Func<bool>>()
			{
                {ChartType.Hpd, HasThresholdHpd},
                {ChartType.HpdVs3k, HasThresholdHpdVs3k},
                {ChartType.Mse, HasThresholdMse},
                {ChartType.Mae, HasThresholdMae},
                {ChartType.MaxError, HasThresholdMaxErr},
                {ChartType.RetRate, HasThresholdRetRate},
                {ChartType.Per, HasThresholdPer},
                {ChartType.Ber, HasThresholdBer},
                {ChartType.Temperature, HasThresholdTemperature},
                {ChartType.LinkStatus, HasThresholdLinkStatus},
                {ChartType.LinkQuality, HasThresholdLinkQuality}
            };
        }

        /// <summary>
        /// Example: a Vs3ss chip with a Vn7ss partner resolves to the partner. A Vn7ss chip with a
        /// Vs3ss partner resolves to itself, because only the reverse pair is listed. Partners of
        /// the same family also resolve to the local chip.
        /// </summary>
        private Chip ResolveChip()
        {
            if (partnerChip != null && chip.Family != partnerChip.Family)
            {
                var compatible = chipFamilyCompatibilityTable
                    .Any(x => x.Key == chip.Family && x.Value == partnerChip.Family);

                if (compatible)
                {
                    return partnerChip;
                }
                else
                {
                    return chip;
                }
            }

            return chip;
        }

        /// <summary>
        /// The dictionary indexer throws KeyNotFoundException for a chart type that has no entry in
        /// the map.
        /// </summary>
        public bool HasThreshold(ChartType type)
        {
            return chartTypeToHasThresholdActions[type]();
        }

        /// <summary>
        /// Several rules here return constants, with no dependence on the chip.
        /// </summary>
        private bool HasThresholdHpd()
        {
            return false;
        }

        private bool HasThresholdHpdVs3k()
        {
            return false;
        }

        private bool HasThresholdMse()
        {
            var resolvedChip = ResolveChip();

            // MSE thresholds are hidden for VsG, Va60xx and APhy families and shown for every
            // other family.
            if (resolvedChip.Family == ChipFamily.VsG ||
                resolvedChip.Family.IsVa60xx() ||
                resolvedChip.Family.IsAPhy())
            {
                return false;
            }

            return true;
        }

        private bool HasThresholdMae()
        {
            return true;
        }

        private bool HasThresholdMaxErr()
        {
            var family = ResolveChip().Family;

            // Families not listed below, such as Vn7ss or Vn8ss, fall through and show the
            // MaxError threshold.
            switch (family)
            {
                case ChipFamily.Vs3ss:
                case ChipFamily.VsG:
                case ChipFamily.Va60x0:
                case ChipFamily.Va61x0:
                case ChipFamily.Va8x2x:

                    return false;
            }

            return true;
        }

        private bool HasThresholdRetRate()
        {
            var family = ResolveChip().Family;

            switch (family)
            {
                case ChipFamily.Vn7ss:
                    {
                        // This test uses the local chip's fiber flag and firmware, not the
                        // resolved chip's, even when the partner decided the family.
                        if (chip.FiberEnabled && chip.Firmware.Version.IsAeMediaDemo())
                        {
                            return false;
                        }

                        break;
                    }

                // Vs3ss breaks out to the final return, so it always shows the RetRate threshold.
                case ChipFamily.Vs3ss:
                    break;
                case ChipFamily.VsG:
                case ChipFamily.Va60x0:
                case ChipFamily.Va61x0:
                case ChipFamily.Va8x2x:
                    return false;


                // Vn8ss and Vn8ts are excluded alongside the VsG and Va families; any unlisted
                // family shows the threshold.
                case ChipFamily.Vn8ss:
                case ChipFamily.Vn8ts:
                    return false;
            }

            return true;
        }

        private bool HasThresholdPer()
        {
            var family = ResolveChip().Family;

            switch (family)
            {
                case ChipFamily.Vn8ss:
                case ChipFamily.Vn8ts:

                    return false;
            }

            return true;
        }

        private bool HasThresholdBer()
        {
            var resolvedChip = ResolveChip();
            switch (resolvedChip.Family)
            {
                case ChipFamily.Vs3ss:
                    // For Vs3ss the BER threshold depends on firmware: it is shown at FW_4_1_25 or
                    // later and hidden before that.
                    return resolvedChip.FirmwareVersion >= FirmwareVersion.FW_4_1_25;
                case ChipFamily.Vn8ss:
                case ChipFamily.Vn8ts:
                    return false;
            }

            return true;
        }

        private bool HasThresholdTemperature()
        {
            return true;
        }

        private bool HasThresholdLinkStatus()
        {
            return false;
        }

        private bool HasThresholdLinkQuality()
        {
            return true;
        }
    }
}
