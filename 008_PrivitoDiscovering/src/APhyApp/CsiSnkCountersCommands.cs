/*
 * Builds the CSI sink counter requests and the commands that freeze counting, and splits counter
 * replies into labelled groups. The full request reads three groups of 16 counters, labelled VC0
 * to VC15, for short, long and start-of-frame packets. The A2I request reads three groups of five,
 * labelled by the display name of CsiVcInputPortEnum. Each group getter checks validity and then
 * hands the raw Data, an offset, a count, a category and a label function to CounterInfo.Parse.
 */
using System;
using System.Collections.Generic;
using Privito.Abstractions;
using Privito.Communication;
using Privito.Communication.APhy;
using Privito.Regs;

namespace Privito.Discovering.APhyApp
{
    public class CsiSnkGetAllCounters : APhyAppCommand
    {
        /// <summary>
        /// The reply size of 192 covers the 48 counters read by the three groups below.
        /// </summary>
        public CsiSnkGetAllCounters(byte portId) : base(HostCmdEnum.Hst_CSI_CNT_AL_RQ, 192)
        {
            Init(portId);
        }
        public CsiSnkGetAllCounters() : base(HostCmdEnum.Hst_CSI_CNT_AL_RQ, 192)
        {
        }

        public void Init(byte portId)
        {
            Parameter = new[] { portId };
        }

        public IEnumerable<CounterInfo> ShortPacketsCounters
        {
            get
            {
                CheckIsValid();
                const byte shorts = 16;
                // The groups sit back to back: short at offset 0, long at 16 and start of frame at
                // 32, each 16 long, so offsets 0 to 47 are covered.
                const byte shortsOffset = 0;
                return CounterInfo.Parse(Data, shortsOffset, shorts, CounterCategory.Undefined,
                    "Short", (i => $"VC{i}")
                );
            }
        }

        public IEnumerable<CounterInfo> LongPacketsCounters
        {
            get
            {
                CheckIsValid();
                const byte longs = 16;
                const byte longsOffset = 16;
                return CounterInfo.Parse(Data, longsOffset, longs, CounterCategory.Undefined,
                    "Long", (i => $"VC{i}")
                );
            }
        }

        public IEnumerable<CounterInfo> StartOfFramePacketsCounters
        {
            get
            {
                CheckIsValid();
                const byte startsOfFrame = 16;
                const byte startsOfFrameOffset = 32;
                return CounterInfo.Parse(Data, startsOfFrameOffset, startsOfFrame, CounterCategory.Undefined,
                    "Start of Frame", (i => $"VC{i}")
                );
            }
        }
    }

    public class CsiSnkGetA2iCounters : APhyAppCommand
    {
        /// <summary>
        /// The reply size of 60 covers the 15 counters in the groups at offsets 0, 5 and 10.
        /// </summary>
        public CsiSnkGetA2iCounters(byte portId) : base(HostCmdEnum.Hst_CSI_A2I_RQ, 60)
        {
            Init(portId);
        }

        public CsiSnkGetA2iCounters() : base(HostCmdEnum.Hst_CSI_A2I_RQ, 60)
        {
        }
        
        public void Init(byte portId)
        {
            Parameter = new[] { portId };
        }

        public IEnumerable<CounterInfo> ShortPacketsCounters
        {
            get
            {
                CheckIsValid();
                const byte shorts = 5;
                const byte shortsOffset = 0;
                // The label casts the index to CsiVcInputPortEnum, so index 0 takes the display
                // name of that enum's value 0.
                return CounterInfo.Parse(Data, shortsOffset, shorts, CounterCategory.AppToInternal,
                    "Short", (i => $"{((CsiVcInputPortEnum)i).GetDisplayName()}")
                );
            }
        }

        public IEnumerable<CounterInfo> LongPacketsCounters
        {
            get
            {
                CheckIsValid();
                const byte longs = 5;
                const byte longsOffset = 5;
                return CounterInfo.Parse(Data, longsOffset, longs, CounterCategory.AppToInternal,
                    "Long", (i => $"{((CsiVcInputPortEnum)i).GetDisplayName()}")
                );
            }
        }

        public IEnumerable<CounterInfo> TotalPacketsCounters
        {
            get
            {
                CheckIsValid();
                const byte total = 5;
                const byte totalOffset = 10;
                return CounterInfo.Parse(Data, totalOffset, total, CounterCategory.AppToInternal,
                    "Total", (i => $"{((CsiVcInputPortEnum)i).GetDisplayName()}")
                );
            }
        }
    }

    public class CsiSnkFreezeAllCounters : APhyAppCommand
    {
        /// <summary>
        /// This overload passes no size to the base and leaves Parameter unset.
        /// </summary>
        public CsiSnkFreezeAllCounters() : base(HostCmdEnum.Hst_CSI_FRZ)
        {
        }

        /// <summary>
        /// Parameter is the port id followed by 1 to freeze or 0 to unfreeze, produced by
        /// Convert.ToByte on the flag.
        /// </summary>
        public CsiSnkFreezeAllCounters(byte portId, bool freeze) : base(HostCmdEnum.Hst_CSI_FRZ, 0)
        {
            Parameter = new[] { portId, Convert.ToByte(freeze) };
        }
    }

    public class CsiSnkFreezeA2iCounters : APhyAppCommand
    {
        public CsiSnkFreezeA2iCounters() : base(HostCmdEnum.Hst_CSI_A2I_RQ_FRZ)
        {
        }

        /// <summary>
        /// The bitmap byte is sent as given after the port id, because Convert.ToByte on a byte
        /// returns it unchanged.
        /// </summary>
        public CsiSnkFreezeA2iCounters(byte portId, byte bitmap) : base(HostCmdEnum.Hst_CSI_A2I_RQ_FRZ, 0)
        {
            Parameter = new[] { portId, Convert.ToByte(bitmap) };
        }
    }
}
