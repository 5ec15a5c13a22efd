/*
 * Per-channel link status for one sample, with per-PHY gear mode, packet count and profile. The
 * calculator runs once in the constructor after all inputs are stored.
 */
namespace ValUE.Business.Monitoring
{
    using System;
    using Privito.Abstractions;
    using Privito.Communication.APhy;

    public class Va70xxLinkStatusSample : IDataMonitorSample
    {
        public Va70xxLinkStatusSample(SampleCalculator calculator, DateTime timestamp, Channels<Va70xxLinkStatus?> value, 
            Channels<APhyLinkGearModeEnum?> gears, Channels<ulong?> totalPacketsPerPhy, Channels<Va70xxProfile?> profilePerPhy)
        {
            Timestamp = timestamp;
            // Value and the packet counts must not be null, but gears and profiles may be.
            Value = value ?? throw new ArgumentNullException(nameof(value));
            Gears = gears;
            ProfilePerPhy = profilePerPhy;
            TotalPacketsPerPhy = totalPacketsPerPhy ?? throw new ArgumentNullException(nameof(TotalPacketsPerPhy));

            // All inputs are assigned before this call, so the calculator sees a fully populated
            // sample.
            calculator.Calculate(this);
        }

        public DateTime Timestamp { get; }

        public Channels<Va70xxLinkStatus?> Value { get; }

        /// <summary>
        /// The normalized values are settable and are not set in the constructor itself.
        /// </summary>
        public Channels<double> NormalizedValue { get; set; }

        public Channels<APhyLinkGearModeEnum?> Gears { get; }

        public Channels<ulong?> TotalPacketsPerPhy { get; }
        
        public Channels<double> NormalizedTotalPacketsPerPhy { get; set; }

        public Channels<Va70xxProfile?> ProfilePerPhy { get; }

        public Channels<SampleQuality> ValueQualities { get; set; } = new Channels<SampleQuality>(SampleQuality.Ideal);
    }
}
