/*
 * Reads a port's CSI source packet counters. It exposes them as four groups of sixteen CounterInfo
 * entries, each built by CounterInfo.Parse from Data.
 */
using System.Collections.Generic;
using Privito.Abstractions;
using Privito.Communication.APhy;

namespace Privito.Discovering.APhyApp
{
    public class CsiSrcGetCounters : APhyAppCommand
    {
        #region Constructors

        /// <summary>
        /// 16*16+16 reserves 272 bytes for the reply.
        /// </summary>
        public CsiSrcGetCounters()
            : base(HostCmdEnum.HOST_CMD_CSI_SRC_GET_COUNTERS, 16*16+16) { }

        public CsiSrcGetCounters(byte portId)
            : base(HostCmdEnum.HOST_CMD_CSI_SRC_GET_COUNTERS, 16*16+16) => Init(portId);

        #endregion

        #region Public methods

        public void Init(byte portId) => Parameter = new[] { portId };

        protected override bool IsDynamicSize => true;

        public IEnumerable<CounterInfo> ShortPacketsCounters
        {
            get
            {
                CheckIsValid();
                // The four getters differ only in their start value (0, 16, 32, 48) and their
                // name, so a layout change must touch all four. The lambda labels index 3 as VC3.
                return CounterInfo.Parse(Data, 0, 16, CounterCategory.Other, "Short", i => $"VC{i}");
            }
        }

        public IEnumerable<CounterInfo> LongPacketsCounters
        {
            get
            {
                CheckIsValid();
                return CounterInfo.Parse(Data, 16, 16, CounterCategory.Other, "Long", i => $"VC{i}");
            }
        }

        public IEnumerable<CounterInfo> StartOfFramePacketsCounters
        {
            get
            {
                CheckIsValid();
                return CounterInfo.Parse(Data, 32, 16, CounterCategory.Other, "Start of Frame", i => $"VC{i}");
            }
        }

        public IEnumerable<CounterInfo> EndOfFramePacketsCounters
        {
            get
            {
                CheckIsValid();
                return CounterInfo.Parse(Data, 48, 16, CounterCategory.Other, "End of Frame", i => $"VC{i}");
            }
        }

        #endregion
    }
}
