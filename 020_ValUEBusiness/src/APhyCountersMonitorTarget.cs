/*
 * Samples the RTS diagnostic counters of one chip port for a counters monitor. GetSample returns
 * all fifteen named values every time. Each value starts null and is filled only when the link
 * reports full lock and the read succeeds. The last three also need app version App_3_5_0 or
 * later. The Counters list uses the same fifteen names, so monitor entries and sample keys line
 * up. Start and AfterGetSample do no work.
 */
using System;
using System.Collections.Generic;
using Privito.Communication.APhyApp;
using Privito.Discovering;
using Privito.Discovering.APhyApp;
using ValUE.Common.Logging;

namespace ValUE.Business
{
    public class APhyCountersMonitorTarget : ICountersMonitorTarget
    {
        /// <summary>
        /// Each name serves as both a sample key and a counter name, so renaming one changes both.
        /// </summary>
        public const string GoodDelivered = "Good Delivered";
        public const string GoodReceived = "Good Received";
        public const string BadDelivered = "Bad Delivered";
        public const string BadReceived = "Bad Received";
        public const string GoodOriginalReceived = "Good Original Received";
        public const string GoodRTSReceived = "Good RTS Received";
        public const string BadOriginalReceived = "Bad Original Received";
        public const string RTSRequestSent = "RTS Request Sent";
        public const string Gaps = "Gaps";
        public const string Drops = "Drops";
        public const string RtsPidRequested = "RTS Pid Requested";
        public const string BadRtsReceived = "Bad RTS Received";
        public const string NotDelivered = "Not Delivered";
        public const string GoodOriginalDelivered = "Good Original Delivered";
        public const string MissOriginalReceived = "Missing Original Received";
        
        private ChipPort _port;
        private APhyAppApi _api;

        /// <summary>
        /// The constructor replaces this initial list through InitCounters.
        /// </summary>
        private List<APhyCounter> _counters = new List<APhyCounter>();

        public APhyCountersMonitorTarget(ChipPort port)
        {
            _port = port;
            InitCounters();
        }

        /// <summary>
        /// Created on first use and reused after that.
        /// </summary>
        public APhyAppApi Api => _api ?? (_api = _port.Chip.Port.CreateAPhyApi());

        public IEnumerable<Counter> Counters => _counters;

        public void AfterGetSample()
        {
        }

        public CountersSample GetSample()
        {
            var sample = new CountersSample();
            // Pre-setting every key means that a sample taken while the link is down, or after a
            // failed read, still holds all fifteen names with null values.
            sample.Values[GoodDelivered] = null;
            sample.Values[GoodReceived] = null;
            sample.Values[BadDelivered] = null;
            sample.Values[BadReceived] = null;
            sample.Values[GoodOriginalReceived] = null;
            sample.Values[GoodRTSReceived] = null;
            sample.Values[BadOriginalReceived] = null;
            sample.Values[BadRtsReceived] = null;
            sample.Values[RTSRequestSent] = null;
            sample.Values[Gaps] = null;
            sample.Values[Drops] = null;
            sample.Values[RtsPidRequested] = null;
            sample.Values[NotDelivered] = null;
            sample.Values[GoodOriginalDelivered] = null;
            sample.Values[MissOriginalReceived] = null;
            try
            {
                // The port id is cast straight to the port enum, so port numbering must match that
                // enum.
                var status = Api.GetLinkStatus(_port.Chip.Address, (Privito.Communication.APhy.APhyPortEnum)_port.Id);
                // Any other link status skips the counter read and leaves every value null.
                if (status == Privito.Abstractions.Va70xxLinkStatus.MASTER_SLAVE_POWER_GOOD_CORE_GOOD_RATE_LOCK)
                {
                    var counters = Api.APhyReadRtsDiagCounters(_port.Chip, (Privito.Communication.APhy.APhyPortEnum) _port.Id);
                    sample.Values[GoodDelivered] = counters.good_delivered;
                    sample.Values[GoodReceived] = counters.good_received;
                    sample.Values[BadDelivered] = counters.bad_delivered;
                    sample.Values[BadReceived] = counters.bad_received;
                    sample.Values[GoodOriginalReceived] = counters.good_original_received;
                    // The good_rst_received and bad_rst_received fields feed the two RTS entries.
                    sample.Values[GoodRTSReceived] = counters.good_rst_received;
                    sample.Values[BadOriginalReceived] = counters.bad_original_received;
                    sample.Values[BadRtsReceived] = counters.bad_rst_received;
                    sample.Values[RTSRequestSent] = counters.rts_request_sent;
                    sample.Values[Gaps] = counters.gaps;
                    sample.Values[Drops] = counters.drops;
                    sample.Values[RtsPidRequested] = counters.rts_pid_requested;
                    // Older app versions leave NotDelivered, GoodOriginalDelivered and
                    // MissOriginalReceived null.
                    if (_port.Chip.APhyApp.Version >= Privito.Abstractions.APhyAppVersion.App_3_5_0)
                    {
                        sample.Values[NotDelivered] = counters.not_delivered;
                        sample.Values[GoodOriginalDelivered] = counters.good_original_delivered;
                        sample.Values[MissOriginalReceived] = counters.miss_original_received;
                    }
                }
            }
            catch (Exception ex)
            {
                // A failure in the status read or the counter read is logged rather than thrown,
                // and the sample is returned with its values still null.
                Logs.Get(_port.Chip.PortName).Warn("Failed to read counters", ex);
            }
            return sample;
        }

        void InitCounters()
        {
            // The order matches the key order in GetSample, including BadRtsReceived before
            // RTSRequestSent.
            _counters = new List<APhyCounter>
            {
                new APhyCounter(_port, GoodDelivered),
                new APhyCounter(_port, GoodReceived),
                new APhyCounter(_port, BadDelivered),
                new APhyCounter(_port, BadReceived),
                new APhyCounter(_port, GoodOriginalReceived),
                new APhyCounter(_port, GoodRTSReceived),
                new APhyCounter(_port, BadOriginalReceived),
                new APhyCounter(_port, BadRtsReceived),
                new APhyCounter(_port, RTSRequestSent),
                new APhyCounter(_port, Gaps),
                new APhyCounter(_port, Drops),
                new APhyCounter(_port, RtsPidRequested),
                new APhyCounter(_port, NotDelivered),
                new APhyCounter(_port, GoodOriginalDelivered),
                new APhyCounter(_port, MissOriginalReceived)
            };
        }

        public bool Start()
        {
            // Reports success without doing anything on the device.
            return true;
        }
    }
}
