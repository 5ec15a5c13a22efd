/*
 * Immutable set of three nullable limits, Failed, Margin and Ideal, that GetRanges turns into
 * ordered quality bands for a value type. The values are held in a tuple, so two instances are
 * equal and hash alike when all three limits match under Tuple equality. A nullable double
 * converts implicitly to a fail-only threshold.
 */
using System;
using System.Linq;
using System.Collections.Generic;

namespace ValUE.Business.Monitoring
{
    public class SampleThresholds
    {
        /// <summary>
        /// Empty holds NaN in all three slots rather than null, so its HasValue checks are true.
        /// </summary>
        public static readonly SampleThresholds Empty = new SampleThresholds(double.NaN, double.NaN, double.NaN);

        private Tuple<double?, double?, double?> _tuple;

        public double? Failed => _tuple.Item1;

        public double? Margin => _tuple.Item2;

        public double? Ideal => _tuple.Item3;

        public SampleThresholds() : this(null, null, null)
        {
        }

        /// <summary>
        /// A single limit sets only Failed; the implicit conversion below uses this constructor, so
        /// assigning 3.0 gives Failed=3 with Margin and Ideal null.
        /// </summary>
        public SampleThresholds(double? failed) : this(failed, null, null)
        {
        }

        public SampleThresholds(double? failed, double? margin, double? ideal)
        {
            _tuple = new Tuple<double?, double?, double?>(failed, margin, ideal);
        }

        public SampleThresholds(double? failed, double? margin)
        {
            _tuple = new Tuple<double?, double?, double?>(failed, margin, null);
        }

        public override bool Equals(object obj)
        {
            SampleThresholds other = obj as SampleThresholds;
            return (other != null) && _tuple.Equals(other._tuple);
        }

        public override int GetHashCode()
        {
            return _tuple.GetHashCode();
        }

        public static implicit operator SampleThresholds(double? value)
        {
            return new SampleThresholds(value);
        }

        /// <summary>
        /// Example for LessIsBetter with Failed=10, Margin=5, Ideal=2: Ideal (-inf,2), Pass (2,5),
        /// Margin (5,10), Fail (10,+inf). For MoreIsBetter the order is reversed, so Failed=2,
        /// Margin=5, Ideal=10 gives Fail (-inf,2), Margin (2,5), Pass (5,10), Ideal (10,+inf).
        /// </summary>
        public IEnumerable<SampleQualityRange> GetRanges(SampleValueType sampleValueType)
        {
            List<SampleQualityRange> ranges = new List<SampleQualityRange>();

            if (sampleValueType == SampleValueType.LessIsBetter)
            {
                // A missing limit becomes an infinity. That turns a band into one that is open on
                // one side or on both, and the filters below then prune it.
                ranges.Add(new SampleQualityRange
                {
                    From = double.NegativeInfinity,
                    To = Ideal ?? (double.PositiveInfinity),
                    Quality = SampleQuality.Ideal
                });

                ranges.Add(new SampleQualityRange
                {
                    From = Ideal ?? (double.NegativeInfinity),
                    To = Margin ?? (double.PositiveInfinity),
                    Quality = SampleQuality.Pass
                });

                ranges.Add(new SampleQualityRange
                {
                    From = Margin ?? (double.NegativeInfinity),
                    To = Failed ?? (double.PositiveInfinity),
                    Quality = SampleQuality.Margin
                });

                ranges.Add(new SampleQualityRange
                {
                    From = Failed ?? (double.NegativeInfinity),
                    To = double.PositiveInfinity,
                    Quality = SampleQuality.Fail
                });
            }
            else
            {
                ranges.Add(new SampleQualityRange
                {
                    From = double.NegativeInfinity,
                    To = Failed ?? (double.PositiveInfinity),
                    Quality = SampleQuality.Fail
                });

                ranges.Add(new SampleQualityRange
                {
                    From = Failed ?? (double.NegativeInfinity),
                    To = Margin ?? (double.PositiveInfinity),
                    Quality = SampleQuality.Margin
                });

                ranges.Add(new SampleQualityRange
                {
                    From = Margin ?? (double.NegativeInfinity),
                    To = Ideal ?? (double.PositiveInfinity),
                    Quality = SampleQuality.Pass
                });

                ranges.Add(new SampleQualityRange
                {
                    From = Ideal ?? (double.NegativeInfinity),
                    To = double.PositiveInfinity,
                    Quality = SampleQuality.Ideal
                });
            }

            // A band open on both ends carries no limit and is dropped. Example: LessIsBetter with
            // only Failed=10 loses Ideal and Pass here.
            ranges = ranges.Where(x => x.From != double.NegativeInfinity || x.To != double.PositiveInfinity).ToList();

            if (!Margin.HasValue)
            {
                // Without a Margin the Margin band still has one finite end, taken from Failed, so
                // it is removed here. The example above is then left with only Fail (10,+inf).
                ranges = ranges.Where(x => x.Quality != SampleQuality.Margin).ToList();
            }

            if (!Ideal.HasValue)
            {
                // Ideal has the same case: a band built from a Margin or Failed limit alone would
                // otherwise be labelled Ideal.
                ranges = ranges.Where(x => x.Quality != SampleQuality.Ideal).ToList();
            }

            return ranges;
        }
    }
}
