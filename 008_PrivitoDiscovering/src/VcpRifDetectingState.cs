/*
 * Detects a VCP device over UART. On local ports, when enabled, it scans a configured list of baud
 * rates until one probe succeeds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Privito.Communication;
using Privito.Communication.Hif;

namespace Privito.Discovering
{
    public class VcpRifDetectingState : VcpDetectingState
    {
        public VcpRifDetectingState(LocalDetector detector) : base(detector)
        {
        }

        public override ProtocolType Protocol => ProtocolType.VCPUART;

        protected override ChipInfo DetectChip(HifApi api)
        {
            if (api.Transport.PortDefinition.IsLocal && DiscoveringOptions.UartBaudRateDetectionEnabled)
            {
                var exceptions = new List<Exception>();
                var baudRates = new List<int>();
                baudRates.AddRange(DiscoveringOptions.UartBaudRateDetectionList);
                // Duplicates are dropped so each rate is tried once. With the list 115200, 9600,
                // 115200, the probe runs at most twice.
                var distinctBaudRates = baudRates.Distinct();
                foreach (var baudRate in distinctBaudRates)
                {
                    // The rate is written both to the shared per-port table and to this API's
                    // context before probing. The first rate that succeeds stays set.
                    CommunicationOptions.UartBaudRates[api.PortName] = baudRate;
                    api.Context.Options.Rate = baudRate;
                    try
                    {
                        return base.DetectChip(api);
                    }
                    catch (Exception exception)
                    {
                        exceptions.Add(new Exception($"Discovering with baud rate {baudRate} failed.", exception));
                    }
                }

                // When every rate fails, the table returns to its default and the context rate is
                // cleared before all failures are thrown together. An empty list throws an
                // AggregateException with no inner exceptions.
                CommunicationOptions.UartBaudRates[api.PortName] = CommunicationOptions.UartBaudRates.DefaultRate;
                api.Context.Options.Rate = null;
                throw new AggregateException(exceptions);
            }
            return base.DetectChip(api);
        }
    }
}
