namespace ValUE.ViewModels.Monitoring
{
    using System;

    using Privito.Abstractions;
    using Privito.Communication.APhy;
    using ValUE.Business;
    using ValUE.Business.Monitoring;
    using ValUE.Common.Resources;

    /// <summary>
    /// Performance monitoring sample value
    /// </summary>
    /// <typeparam name="T">Type of the sample value</typeparam>
    public class PerfMonSampleValue<T> : ViewModelBaseExtended
    {
        private T _value;
        private SampleQuality _quality;

        /// <summary>
        /// Gets or sets value of the sample
        /// </summary>
        public T Value
        {
            get { return _value; }
            set
            {
                SetProperty(ref _value, value);
            }
        }

        /// <summary>
        /// Gets text representation of the value
        /// </summary>
        public virtual string DisplayValue
        {
            // Throws NullReferenceException when T is a reference type and Value is null; the
            // nullable value types used below give an empty string instead.
            get { return this.Value.ToString(); }
        }

        /// <summary>
        /// Gets or sets quality of the sample
        /// </summary>
        public SampleQuality Quality
        {
            get
            {
                return _quality;
            }

            set
            {
                SetProperty(ref _quality, value);
            }
        }
    }

    /// <summary>
    /// Performance monitoring sample value or type double
    /// </summary>
    public class PerfMonSampleDoubleValue : PerfMonSampleValue<double?>
    {
        /// <summary>
        /// Gets text representation of the value
        /// </summary>
        public override string DisplayValue
        {
            get
            {
                // Null, NaN and infinities show as "N/A"; otherwise four decimals, so 1.5 becomes
                // "1.5000".
                return this.Value == null || double.IsNaN(this.Value.Value) || double.IsInfinity(this.Value.Value) ? "N/A" : string.Format("{0:0.0000}", this.Value);
            }
        }
    }

    /// <summary>
    /// Performance monitoring sample value of counter in <see cref="PerfMonSampleDoubleValue"/> composition  
    /// </summary>
    public class PerfMonSampleCounterValue : PerfMonSampleValue<double?>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="PerfMonSampleCounterValue"/> class.
        /// </summary>
        /// <param name="useEmptyStringForNAValue">Indicates whether empty string will be used or 'N/A' if no value is set</param>
        public PerfMonSampleCounterValue(bool useEmptyStringForNAValue = false)
        {
            this.UseEmptyStringForNAValue = useEmptyStringForNAValue;
        }

        /// <summary>
        /// Gets a value indicating whether empty string will be used or 'N/A' if no value is set
        /// </summary>
        public bool UseEmptyStringForNAValue { get; private set; }

        /// <summary>
        /// Gets text representation of the value
        /// </summary>
        public override string DisplayValue
        {
            get
            {
                // Counters can show blank instead of "N/A", chosen at construction and fixed
                // afterwards.
                var displayValueFormat = this.UseEmptyStringForNAValue ? string.Empty : "N/A";
                // No format is applied, so a counter shows its full precision.
                return this.Value == null || double.IsNaN(this.Value.Value) || double.IsInfinity(this.Value.Value) ? displayValueFormat : string.Format("{0}", this.Value);
            }
        }
    }

    /// <summary>
    /// Performance monitoring sample value of Va70xx Link Status
    /// </summary>
    public class PerfMonVa70xxLinkStatusValue : PerfMonSampleValue<Va70xxLinkStatus?>
    {
        /// <summary>
        /// Gets text representation of the value
        /// </summary>
        public override string DisplayValue
        {
            get
            {
                return this.Value == null ? "N/A" : string.Format("{0}", this.Value);
            }
        }
    }

    /// <summary>
    /// Performance monitoring sample value of Va70xx Gear
    /// </summary>
    public class PerfMonVa70xxLinkGearValue : PerfMonSampleValue<APhyLinkGearModeEnum?>
    {
        public PerfMonVa70xxLinkGearValue(ChipFamily chipFamily)
        {
            this.ChipFamily = chipFamily;
        }

        /// <summary>
        /// Gets Chip family
        /// </summary>
        public ChipFamily ChipFamily { get; private set; }

        /// <summary>
        /// Gets text representation of the value
        /// </summary>
        public override string DisplayValue
        {
            get
            {
                // Only the Petra family uses the primary A2A text for the gear mode.
                bool isPrimaryA2a = (ChipFamily == ChipFamily.Petra);
                // If ToText returns null, the empty string is shown.
                return this.Value == null ? "N/A" : this.Value.Value.ToText(isPrimaryA2a) ?? string.Empty;
            }
        }
    }

    /// <summary>
    /// Performance monitoring sample value of Va70xx Link Quality
    /// </summary>
    public class PerfMonVa70xxLinkQualityValue : PerfMonSampleValue<LinkQualityLevelEnum?>
    {
        /// <summary>
        /// Gets text representation of the value
        /// </summary>
        public override string DisplayValue
        {
            get
            {
                return this.Value == null ? "N/A" : this.Value.Value.ToText() ?? "N/A";
            }
        }

        /// <summary>
        /// Indicates when there is no link
        /// </summary>
        public bool IsNoLink
        {
            // A null Value also gives false, because lifted equality with null is false.
            get { return this.Value == LinkQualityLevelEnum.Level0; }
        }
    }

    /// <summary>
    /// Performance monitoring sample value of Va70xx Phy Type
    /// </summary>
    public class PerfMonVa70xxPhyTypeValue : PerfMonSampleValue<CsiPhyTypeEnum?>
    {
        /// <summary>
        /// Gets text representation of the value
        /// </summary>
        public override string DisplayValue
        {
            get
            {
                if (this.Value.HasValue)
                {
                    // Any other phy type, or no value, gives an empty string.
                    switch (this.Value.Value)
                    {
                        case CsiPhyTypeEnum.D_PHY:
                            return "D";
                        case CsiPhyTypeEnum.C_PHY:
                            return "C";
                    }
                }

                return string.Empty;
            }
        }
    }

    /// <summary>
    /// Performance monitoring sample value of Va70xx Profiles
    /// </summary>
    public class PerfMonVa70xxProfileValue : PerfMonSampleValue<Va70xxProfile?>
    {
        /// <summary>
        /// Gets text representation of the value
        /// </summary>
        public override string DisplayValue
        {
            get
            {
                if (this.Value.HasValue)
                {
                    switch (this.Value.Value)
                    {
                        // Trained is shown as "P1" and Untrained as "P2"; other profiles show
                        // blank.
                        case Va70xxProfile.Trained:
                            return "P1";
                        case Va70xxProfile.Untrained:
                            return "P2";
                    }
                }

                return string.Empty;
            }
        }
    }

    /// <summary>
    /// Performance monitoring sample value or type retransmission rate
    /// </summary>
    public class PerfMonSampleRetRateValue : PerfMonSampleValue<double>
    {
        /// <summary>
        /// Gets text representation of the value
        /// </summary>
        public override string DisplayValue
        {
            get
            {
                string displayValue = CommonStrings.NA;
                // Value is non-nullable here, so NaN is the only "no data" marker. Infinity still
                // formats.
                if (!double.IsNaN(this.Value))
                {
                    displayValue = string.Format("1:{0}", this.Value);
                    // NoSignal quality overrides the formatted ratio with the no-RTS text.
                    if (this.Quality == SampleQuality.NoSignal)
                    {
                        displayValue = CommonStrings.NoRts;
                    }
                }

                // Raises a change on Quality every time the display text is read, so bindings that
                // depend on Quality refresh along with the text.
                this.RaisePropertyChanged("Quality");
                return displayValue;
            }
        }
    }

    /// <summary>
    /// Performance monitoring sample value or type ber status
    /// </summary>
    public class PerfMonSampleBerStatusValue : PerfMonSampleDoubleValue
    {
        /// <summary>
        /// Gets text representation of the value
        /// </summary>
        public override string DisplayValue
        {
            get
            {
                // The value is an exponent rounded to an integer, so -6.4 shows as "1e-6".
                // Infinity is not filtered here.
                return !this.Value.HasValue || double.IsNaN(this.Value.Value) ? "N/A" : string.Format("1e{0:0}", this.Value);
            }
        }
    }

    /// <summary>
    /// Performance monitoring sample value or type per status
    /// </summary>
    public class PerfMonSamplePerStatusValue : PerfMonSampleDoubleValue
    {
        /// <summary>
        /// Gets text representation of the value
        /// </summary>
        public override string DisplayValue
        {
            get
            {
                return !this.Value.HasValue || double.IsNaN(this.Value.Value) ? "N/A" : string.Format("1e{0:0}", this.Value);
            }
        }
    }

    /// <summary>
    /// Performance monitoring sample value or type per status
    /// </summary>
    public class PerfMonSampleVa70xxPerStatusValue : PerfMonSampleDoubleValue
    {
        /// <summary>
        /// Gets text representation of the value
        /// </summary>
        public override string DisplayValue
        {
            get
            {
                string displayValue = CommonStrings.NA;
                if (this.Value != null && !double.IsNaN(this.Value.Value))
                {
                    displayValue = string.Format("1e{0:0}", this.Value);
                    // The NoError sentinel replaces the exponent text after formatting.
                    if (this.Value == APhyBistPerCounter.NoError)
                    {
                        displayValue = CommonStrings.NoError;
                    }
                }

                return displayValue;
            }
        }
    }

    /// <summary>
    /// Performance monitoring sample value or type retransmission rate
    /// </summary>
    public class PerfMonSampleVa70xxRetRateValue : PerfMonSampleDoubleValue
    {
        /// <summary>
        /// Gets text representation of the value
        /// </summary>
        public override string DisplayValue
        {
            get
            {
                string displayValue = CommonStrings.NA;
                if (this.Value != null && !double.IsNaN(this.Value.Value))
                {
                    // The value is shown as "1:" plus four decimals, so 2500 becomes
                    // "1:2500.0000".
                    displayValue = string.Format("1:{0:0.0000}", this.Value);
                    if (this.Quality == SampleQuality.NoSignal)
                    {
                        displayValue = CommonStrings.NoRts;
                    }
                }

                return displayValue;
            }
        }
    }

    /// <summary>
    /// Performance monitoring sample value or type ber status
    /// </summary>
    public class PerfMonSampleVa70xxBerStatusValue : PerfMonSampleDoubleValue
    {
        /// <summary>
        /// Gets text representation of the value
        /// </summary>
        public override string DisplayValue
        {
            get
            {
                if (this.Value != null && !double.IsNaN(this.Value.Value))
                {
                    // The sentinel is compared before formatting, so it never shows as an
                    // exponent.
                    if (this.Value == APhyBistBerCounter.NoError)
                    {
                        return CommonStrings.NoError;
                    }
                    else
                    {
                        return string.Format("1e{0:0}", this.Value);
                    }
                }
                else
                {
                    return "N/A";
                }
            }
        }
    }

    /// <summary>
    /// Performance monitoring sample value or type per status
    /// </summary>
    public class PerfMonSampleTemperatureValue : PerfMonSampleDoubleValue
    {
        /// <summary>
        /// Gets text representation of the value
        /// </summary>
        public override string DisplayValue
        {
            get
            {
                // Rounded to a whole number, so 41.6 shows as "42".
                return !this.Value.HasValue || double.IsNaN(this.Value.Value) ? "N/A" : string.Format("{0:0}", this.Value);
            }
        }
    }
}
