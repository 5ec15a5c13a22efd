/*
 * Reads a port's self-test settings directly from chip registers and packs them into keyed device
 * configurations. Each private reader picks the register address for channel 0 to 3 from Port.Id,
 * then reads it through a RegApi that is created on first use and reused after that. LoadConfigTx
 * reads three control registers, takes fields out of them, and reads the rate register only for
 * one payload-size type. LoadConfigRx reads the four threshold registers. Control and rate reads
 * log a warning and return null on any exception, while threshold reads let exceptions reach the
 * caller.
 */
using System;
using Privito.Common.Bytes;
using Privito.Discovering.Regs;
using ValUE.Common.Logging;
using Privito.Communication.APhy;

namespace ValUE.Business
{    
    /// <summary>
    /// Class for reading BIST configuration from the board using direct register access
    /// </summary>
    public class BistRegApi : BistApi
    {
        /// <summary>
        /// Null until the Api getter first runs; nothing else assigns it.
        /// </summary>
        private RegApi _api; 

        public ChipPort Port { get; }

        private RegApi Api
        {
            get
            {
                // Built on first access from the chip's port and cached in _api, so every later
                // read in this instance shares one RegApi.
                return _api ?? (_api = new RegApi(Port.Chip.Port));
            }
        }

        /// <summary>
        /// Only stores the port; no register access happens until a Load method runs.
        /// </summary>
        public BistRegApi(ChipPort port)
        {
            Port = port;
        }
                       
        /// <summary>
        /// A failed control-register read yields null, which leaves every field taken from that
        /// register null in the result.
        /// </summary>
        public override APhyBistDeviceTxConfiguration LoadConfigTx()
        {
            var ctrlReg = ReadBistCtrlReg1();
            var ctrlReg2 = ReadBistCtrlReg2();
            var extCtrlReg = ReadBistExtCtrlReg();           

            uint? pType = null;
            uint? txType = null;
            uint? pSizeMin = null;
            uint? pSizeMax = null;
            uint? btPeriod = null;
            if(ctrlReg != null)
            {
                txType = ByteConverter.ExtractField(ctrlReg.Value, 4, 4);
                pType = ByteConverter.ExtractField(ctrlReg.Value, 24, 4);
                pSizeMax = ByteConverter.ExtractField(ctrlReg.Value, 28, 4);
            }

            // pSizeMin comes from the second control register alone, so it can be present even
            // when the fields of the first register are null.
            if(ctrlReg2 != null)
            {
                pSizeMin = ByteConverter.ExtractField(ctrlReg2.Value, 2, 4);                                                  
            }

            // btPeriod is the only value taken from the extended control register.
            if (extCtrlReg != null)
            {
                btPeriod = ByteConverter.ExtractField(extCtrlReg.Value, 0, 9);                                                    
            }

            APhyBistDeviceTxConfiguration config = new APhyBistDeviceTxConfiguration();
            config[CyletraBistParamE.BIST_TX_PAYLOAD_SIZE_MIN] = btPeriod;
            config[CyletraBistParamE.BIST_TX_MODE] = pType;
            config[CyletraBistParamE.BIST_TX_PATTERN_TYPE] = pSizeMax;
            config[CyletraBistParamE.BIST_TX_PAYLOAD_SIZE_MAX] = pSizeMin;
            config[CyletraBistParamE.BIST_TX_RATE] = null;
            config[CyletraBistParamE.BIST_TX_RATE_FOR_EXTEND_MODE] = null;
            config[CyletraBistParamE.BIST_TX_PACKET_PERIOD_IN_BIG_TICKS] = null;
                
            // The pType field, stored under BIST_TX_MODE, decides the rate keys. The extended
            // payload-size type reads the rate register into both rate keys, and the random type
            // copies txType into the big-ticks key. Any other value, or a null pType, leaves all
            // three rate keys null.
            if(pType != null)
            {
                if((byte)pType == (Byte)cyletra_bist_payload_size_type_e.CYLETRA_BIST_PAYLOAD_SIZE_TYPE_EXTENDED)
                {
                    // A failed rate read returns null, so both extend-mode keys are then null.
                    var rate = ReadRateForExtendedMode();
                    config[CyletraBistParamE.BIST_TX_RATE] = rate;
                    config[CyletraBistParamE.BIST_TX_RATE_FOR_EXTEND_MODE] = rate;
                }
                else if((byte)pType == (Byte)cyletra_bist_payload_size_type_e.CYLETRA_BIST_PAYLOAD_SIZE_TYPE_RANDOM)
                {
                    config[CyletraBistParamE.BIST_TX_PACKET_PERIOD_IN_BIG_TICKS] = txType;                     
                }
            }

            // The returned config holds all seven transmit keys, any of which may be null.
            return config;
        }

        /// <summary>
        /// The four threshold reads are not wrapped in try blocks, so a register failure throws out
        /// of this method instead of leaving a null entry.
        /// </summary>
        public override APhyBistDeviceRxConfiguration LoadConfigRx()
        {
            var config = new APhyBistDeviceRxConfiguration();
            config[CyletraBistParamE.WPCB_BIST_RX_BER_PKT_L_THRESHOLD] = ReadBistBerPktLThresholdReg();
            config[CyletraBistParamE.WPCB_BIST_RX_BER_PKT_H_THRESHOLD] = ReadBistBerPktHThresholdReg();
            config[CyletraBistParamE.WPCB_BIST_RX_PER_PKT_L_THRESHOLD] = ReadBistPerPktLThresholdReg();
            config[CyletraBistParamE.WPCB_BIST_RX_PER_PKT_H_THRESHOLD] = ReadBistPerPktHThresholdReg();

            return config;
        }
        
        private uint? ReadBistExtCtrlReg()
        {
            UInt16 reg = 0;
            try
            {
                // Channel ids 0 to 3 each have their own register. Any other id matches no case,
                // so the read goes to address 0.
                switch (Port.Id)
                {
                    case 0:
                        reg = AcmdRegAddresses.CH0_BIST_EXT_CTRL_VA70XX;
                        break;
                    case 1:
                        reg = AcmdRegAddresses.CH1_BIST_EXT_CTRL_VA70XX;
                        break;
                    case 2:
                        reg = AcmdRegAddresses.CH2_BIST_EXT_CTRL_VA70XX;
                        break;
                    case 3:
                        reg = AcmdRegAddresses.CH3_BIST_EXT_CTRL_VA70XX;
                        break;
                }

                // The raw register value is returned as the nullable result.
                return Api.ReadAcmdReg(Port.Chip,reg);
            }
            catch (Exception e)
            {
                // Logs the register address and returns null, so the loader continues with its
                // other registers.
                Logs.Get(Port.Chip.PortName).Warn($"Failed to read {reg}", e);
                return null;
            }
        }
      
        private uint? ReadBistCtrlReg1()
        {
            UInt16 reg = 0;
            try
            {
                switch (Port.Id)
                {
                    case 0:
                        reg = AcmdRegAddresses.CH0_BIST_CTRL_VA70XX;
                        break;
                    case 1:
                        reg = AcmdRegAddresses.CH1_BIST_CTRL_VA70XX;
                        break;
                    case 2:
                        reg = AcmdRegAddresses.CH2_BIST_CTRL_VA70XX;
                        break;
                    case 3:
                        reg = AcmdRegAddresses.CH3_BIST_CTRL_VA70XX;
                        break;
                }

                return Api.ReadAcmdReg(Port.Chip, reg);
            }
            catch (Exception e)
            {
                Logs.Get(Port.Chip.PortName).Warn($"Failed to read {reg}", e);
                return null;
            }
        }

        private uint? ReadBistCtrlReg2()
        {
            UInt16 reg = 0;
            try
            {
                switch (Port.Id)
                {
                    case 0:
                        reg = AcmdRegAddresses.CH0_BIST_CTRL2_VA70XX;
                        break;
                    case 1:
                        reg = AcmdRegAddresses.CH1_BIST_CTRL2_VA70XX;
                        break;
                    case 2:
                        reg = AcmdRegAddresses.CH2_BIST_CTRL2_VA70XX;
                        break;
                    case 3:
                        reg = AcmdRegAddresses.CH3_BIST_CTRL2_VA70XX;
                        break;
                }
                return Api.ReadAcmdReg(Port.Chip, reg);
            }
            catch (Exception e)
            {
                Logs.Get(Port.Chip.PortName).Warn($"Failed to read {reg}", e);
                return null;
            }
        }

        private uint? ReadRateForExtendedMode()
        {
            try
            {                
                // reg is declared inside the try, so the warning below cannot name the address and
                // uses a fixed message instead.
                UInt16 reg = 0;
                switch (Port.Id)
                {
                    case 0:
                        reg = AcmdRegAddresses.CH0_BIST_RATE_VA70XX;
                        break;
                    case 1:
                        reg = AcmdRegAddresses.CH1_BIST_RATE_VA70XX;
                        break;
                    case 2:
                        reg = AcmdRegAddresses.CH2_BIST_RATE_VA70XX;
                        break;
                    case 3:
                        reg = AcmdRegAddresses.CH3_BIST_RATE_VA70XX;
                        break;
                }                
                uint res = Api.ReadAcmdReg(Port.Chip, reg);
                
                return ByteConverter.ExtractField(res, 0, 16);
                                
            }
            catch (Exception e)
            {
                Logs.Get(Port.Chip.PortName).Warn($"Failed to Read Packet Delay", e);
                return null;
            }
            
        }

        /// <summary>
        /// Threshold readers return a plain uint, so each threshold entry that LoadConfigRx stores
        /// is non-null whenever the read succeeds.
        /// </summary>
        private uint ReadBistPerPktLThresholdReg()
        {
            ushort reg = 0;
            switch (Port.Id)
            {
                case 0:
                    reg = AcmdRegAddresses.CH0_BIST_PER_PKT_THR_L_VA70XX;
                    break;
                case 1:
                    reg = AcmdRegAddresses.CH1_BIST_PER_PKT_THR_L_VA70XX;
                    break;
                case 2:
                    reg = AcmdRegAddresses.CH2_BIST_PER_PKT_THR_L_VA70XX;
                    break;
                case 3:
                    reg = AcmdRegAddresses.CH3_BIST_PER_PKT_THR_L_VA70XX;
                    break;

            }
            return Api.ReadAcmdReg(Port.Chip, reg);
        }

        private uint ReadBistPerPktHThresholdReg()
        {
            ushort reg = 0;
            switch (Port.Id)
            {
                case 0:
                    reg = AcmdRegAddresses.CH0_BIST_PER_PKT_THR_H_VA70XX;
                    break;
                case 1:
                    reg = AcmdRegAddresses.CH1_BIST_PER_PKT_THR_H_VA70XX;
                    break;
                case 2:
                    reg = AcmdRegAddresses.CH2_BIST_PER_PKT_THR_H_VA70XX;
                    break;
                case 3:
                    reg = AcmdRegAddresses.CH3_BIST_PER_PKT_THR_H_VA70XX;
                    break;

            }
            // This uses the same channel mapping as the other readers; with no try here, a read
            // failure propagates to LoadConfigRx.
            return Api.ReadAcmdReg(Port.Chip, reg);
        }

        private uint ReadBistBerPktLThresholdReg()
        {

            ushort reg = 0;
            switch (Port.Id)
            {
                case 0:
                    reg = AcmdRegAddresses.CH0_BIST_BER_PKT_THR_L_VA70XX;
                    break;
                case 1:
                    reg = AcmdRegAddresses.CH1_BIST_BER_PKT_THR_L_VA70XX;
                    break;
                case 2:
                    reg = AcmdRegAddresses.CH2_BIST_BER_PKT_THR_L_VA70XX;
                    break;
                case 3:
                    reg = AcmdRegAddresses.CH3_BIST_BER_PKT_THR_L_VA70XX;
                    break;

            }
            return Api.ReadAcmdReg(Port.Chip, reg);
        }

        private uint ReadBistBerPktHThresholdReg()
        {
            ushort reg = 0;
            switch (Port.Id)
            {
                case 0:
                    reg = AcmdRegAddresses.CH0_BIST_BER_PKT_THR_H_VA70XX;
                    break;
                case 1:
                    reg = AcmdRegAddresses.CH1_BIST_BER_PKT_THR_H_VA70XX;
                    break;
                case 2:
                    reg = AcmdRegAddresses.CH2_BIST_BER_PKT_THR_H_VA70XX;
                    break;
                case 3:
                    reg = AcmdRegAddresses.CH3_BIST_BER_PKT_THR_H_VA70XX;
                    break;

            }
            // This is the high half that the receive GetConfig joins with the low BER threshold,
            // passing high first to ByteConverter.ToUInt64.
            return Api.ReadAcmdReg(Port.Chip, reg);
        }
    }
}
