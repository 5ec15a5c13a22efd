/*
 * Fixed-key parameter tables for BIST. Each subclass constructor registers its allowed keys with
 * null values, and from then on the indexer only updates those keys. Enumerating yields every
 * registered key with its value, nulls included.
 */
using System.Collections;
using System.Collections.Generic;
using Privito.Communication.APhy;
using Privito.Common.Units;

namespace ValUE.Business
{
    public class APhyBistDeviceConfiguration : IEnumerable<KeyValuePair<CyletraBistParamE, uint?>>
    {
        /// <summary>
        /// Only the subclass constructors add entries, and a null value marks a parameter that has
        /// no value set.
        /// </summary>
        protected Dictionary<CyletraBistParamE, uint?> _params;

        public APhyBistDeviceConfiguration()
        {
            _params = new Dictionary<CyletraBistParamE, uint?>();
        }

        public uint? this[CyletraBistParamE key]
        {
            // Reading a key that was never registered throws KeyNotFoundException from the
            // dictionary. A plain base instance has no keys, so every read or write on it fails.
            get => _params[key];
            set
            {
                // Setting a key the subclass did not register throws, so an RX table cannot take a
                // TX parameter such as PACKET_RATE.
                if (_params.ContainsKey(key))
                    _params[key] = value;
                else
                    throw new System.InvalidOperationException($"Parameter {key} is not exists");
            }
        }

        /// <summary>
        /// Both enumerators are explicit interface implementations, so they are reached through
        /// foreach or the interface and are not public methods of the class.
        /// </summary>
        IEnumerator<KeyValuePair<CyletraBistParamE, uint?>> IEnumerable<KeyValuePair<CyletraBistParamE, uint?>>.GetEnumerator()
        {
            return _params.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator() => _params.GetEnumerator();
    }

    public class APhyBistDeviceRxConfiguration : APhyBistDeviceConfiguration
    {
        public APhyBistDeviceRxConfiguration()
        {
            // Sixteen RX keys. The thresholds and the received totals come as HIGH and LOW pairs
            // of 32-bit words.
            _params[CyletraBistParamE.BIST_PARAM_BER_THRESHOLD_HIGH] = null;
            _params[CyletraBistParamE.BIST_PARAM_BER_THRESHOLD_LOW] = null;
            _params[CyletraBistParamE.BIST_PARAM_RX_MAX_BURST_LENGTH] = null;
            _params[CyletraBistParamE.BIST_PARAM_RX_MAX_PACKET_SIZE] = null;
            _params[CyletraBistParamE.BIST_PARAM_RX_MAX_PREAMBLE_SIZE] = null;
            _params[CyletraBistParamE.BIST_PARAM_RX_MIN_BURST_LENGTH] = null;
            _params[CyletraBistParamE.BIST_PARAM_RX_MIN_PACKET_SIZE] = null;
            _params[CyletraBistParamE.BIST_PARAM_RX_MIN_PREAMBLE_SIZE] = null;
            _params[CyletraBistParamE.BIST_PARAM_RX_TOTAL_BURST_COUNTER_HIGH] = null;
            _params[CyletraBistParamE.BIST_PARAM_RX_TOTAL_BURST_COUNTER_LOW] = null;
            _params[CyletraBistParamE.BIST_PARAM_RX_TOTAL_PACKET_COUNTER_HIGH] = null;
            _params[CyletraBistParamE.BIST_PARAM_RX_TOTAL_PACKET_COUNTER_LOW] = null;
            _params[CyletraBistParamE.BIST_PARAM_PER_THRESHOLD_HIGH] = null;
            _params[CyletraBistParamE.BIST_PARAM_PER_THRESHOLD_LOW] = null;
            _params[CyletraBistParamE.BIST_PARAM_MAX_PREAMBLE_SIZE_32_BITS_0] = null;
            _params[CyletraBistParamE.BIST_PARAM_MAX_PREAMBLE_SIZE_32_BITS_1] = null;
        }
    }

    public class APhyBistDeviceTxConfiguration : APhyBistDeviceConfiguration
    {
        public APhyBistDeviceTxConfiguration()
        {
            // Seventeen TX keys, each null until it is set through the indexer.
            _params[CyletraBistParamE.BIST_PARAM_BURST_LENGTH] = null;
            _params[CyletraBistParamE.BIST_PARAM_TLV_LENGTH] = null;
            _params[CyletraBistParamE.BIST_PARAM_TLV_PADDING] = null;
            _params[CyletraBistParamE.BIST_PARAM_DID] = null;
            _params[CyletraBistParamE.BIST_PARAM_PID] = null;
            _params[CyletraBistParamE.BIST_PARAM_PACKET_RATE] = null;
            _params[CyletraBistParamE.BIST_PARAM_Unknown] = null;
            _params[CyletraBistParamE.BIST_PARAM_TX_PACKET_SENT] = null;
            _params[CyletraBistParamE.BIST_PARAM_SID] = null;
            _params[CyletraBistParamE.BIST_PARAM_PMA_BURST_TX_LENGTH] = null;
            _params[CyletraBistParamE.BIST_PARAM_PACKET_LENGTH] = null;
            _params[CyletraBistParamE.BIST_PARAM_OP_MODE] = null;
            _params[CyletraBistParamE.BIST_PARAM_SEED_REGISTER] = null;
            _params[CyletraBistParamE.BIST_PARAM_PATTERN_SELECT] = null;
            _params[CyletraBistParamE.BIST_PARAM_N_PERIOD_PKT_BURST_Kbps] = null;
            _params[CyletraBistParamE.BIST_PARAM_N_PERIOD_PKT_BURST_Mpps] = null;
            _params[CyletraBistParamE.BIST_PARAM_PMA_MMD_TX_LENGTH] = null;
        }

        /// <summary>
        /// Gear is kept outside the parameter dictionary, so it is not enumerated with the other
        /// parameters.
        /// </summary>
        public APhyLinkGearModeEnum? Gear { get; set; }
    }
}
