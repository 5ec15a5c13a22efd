/*
 * Reads a port's receive BIST results, whose layout depends on App.IsVa70xxB0(). The same check
 * picks both the reserved size and the parser, so the two must stay in step. When the check is
 * true, ParseB0 decodes the reply; otherwise ParseA0 does.
 */
using Privito.Common.Bytes;
using Privito.Abstractions;
using Privito.Communication.APhy;

namespace Privito.Discovering.APhyApp
{
    public class BistRxReadResultsCommand : APhyAppCommand
    {
        #region Constructors

        public BistRxReadResultsCommand()
            : base(HostCmdEnum.HOST_CMD_BIST_READ_RESULTS_RX) { }

        public BistRxReadResultsCommand(byte portId)
            : base(HostCmdEnum.HOST_CMD_BIST_READ_RESULTS_RX) => Init(portId);

        protected override bool IsDynamicSize => true;
        protected override bool IsAppSpecific => true;

        /// <summary>
        /// When the check is true, the size is 4 × 29 = 116 bytes, matching the 29 words ParseB0
        /// reads. Otherwise it is 4 × 33 = 132, matching ParseA0's 48 skipped bytes plus 21 words
        /// (48 + 84).
        /// </summary>
        protected override ushort DefaultSize => (ushort) (App.IsVa70xxB0() ? 4 * 29: 4 * 33);
        #endregion

        #region Public methods

        public void Init(byte portId) => Parameter = new[] { portId };

        public CyletraBistRxCounters RxResults
        {
            get
            {
                CheckIsValid();
                return App.IsVa70xxB0() ? ParseB0() : ParseA0();
            }
        }

        private CyletraBistRxCounters ParseA0()
        {
            var counters = new CyletraBistRxCounters();
            var reader = new ByteReader(Data);
            // The first 48 bytes (12 words) are skipped, not decoded, before the counters start.
            reader.ReadBytes(48);

            // Counters wider than 32 bits arrive as separate low and high words, low word first.
            // The reader advances on each call, so the read order is the layout.
            counters.PER_good_pkt_cnt_L = reader.ReadUInt32();
            counters.PER_good_pkt_cnt_H = reader.ReadUInt32();
            counters.PER_bad_crc_pkt_cnt_L = reader.ReadUInt32();
            counters.PER_bad_crc_pkt_cnt_H = reader.ReadUInt32();
            counters.PER_missing_pkt_cnt_L = reader.ReadUInt32();
            counters.PER_missing_pkt_cnt_H = reader.ReadUInt32();
            counters.bistBADbitCounter = reader.ReadUInt32();
            counters.BER_total_pkt_cnt_L = reader.ReadUInt32();
            counters.BER_total_pkt_cnt_H = reader.ReadUInt32();
            counters.BER_prbs_err_bit_cnt_L = reader.ReadUInt32();
            counters.BER_prbs_err_bit_cnt_H = reader.ReadUInt32();

            // Ten latency counters follow. ParseA0 leaves unset the jitter and timing fields that
            // ParseB0 fills.
            counters.latency_counters = new uint[10];
            for (var i = 0; i < 10; i++)
            {
                counters.latency_counters[i] = reader.ReadUInt32();
            }

            return counters;
        }
        private CyletraBistRxCounters ParseB0()
        {
            var counters = new CyletraBistRxCounters();
            var reader = new ByteReader(Data);

            // Unlike ParseA0, the counters start at offset 0, with no skipped header.
            counters.PER_good_pkt_cnt_L = reader.ReadUInt32();
            counters.PER_good_pkt_cnt_H = reader.ReadUInt32();
            counters.PER_bad_crc_pkt_cnt_L = reader.ReadUInt32();
            counters.PER_bad_crc_pkt_cnt_H = reader.ReadUInt32();
            counters.PER_missing_pkt_cnt_L = reader.ReadUInt32();
            counters.PER_missing_pkt_cnt_H = reader.ReadUInt32();
            counters.bistBADbitCounter = reader.ReadUInt32();
            counters.BER_total_pkt_cnt_L = reader.ReadUInt32();
            counters.BER_total_pkt_cnt_H = reader.ReadUInt32();
            counters.BER_prbs_err_bit_cnt_L = reader.ReadUInt32();
            counters.BER_prbs_err_bit_cnt_H = reader.ReadUInt32();

            counters.latency_counters = new uint[10];
            for (var i = 0; i < 10; i++)
            {
                counters.latency_counters[i] = reader.ReadUInt32();
            }

            // Eight more words follow the latency counters. SumOfBistJitterReg is read high word
            // first, the reverse of the other split counters.
            counters.MinTimeJitterReg = reader.ReadUInt32();
            counters.MaxTimeJitterReg = reader.ReadUInt32();
            counters.SumOfBistJitterReg_H = reader.ReadUInt32();
            counters.SumOfBistJitterReg_L = reader.ReadUInt32();
            counters.NumElementsInSumDeltaTSReg = reader.ReadUInt32();
            counters.bistMissOrderCntReg = reader.ReadUInt32();
            counters.BistRxTimeCntReg_L = reader.ReadUInt32();
            counters.BistRxTimeCntReg_H = reader.ReadUInt32();

            return counters;
        }

        #endregion
    }
}
