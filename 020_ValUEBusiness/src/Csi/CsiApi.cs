/*
 * Wraps a chip's APhyAppApi for one CSI port and sends each request to the source or sink command
 * set according to the port's side. Rx side ports use the CsiSrc commands, mostly addressed by
 * chip address only, while Tx side ports use the CsiSnk commands with the port Id cast to a byte.
 * The side and the APhyAppApi are fixed when the instance is built, so later changes to the port's
 * side or active transport are not seen here. For an unsupported side, readers throw, return null
 * or return an empty sequence, depending on the method, while several setters send their command
 * without checking the side.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Privito.Discovering.APhyApp;
using Privito.Communication.APhy;
using Privito.Abstractions;
using Privito.Discovering;
using Privito.Discovering.APhy;
using ValUE.Common.Logging;
using Privito.Communication.APhyApp;

namespace ValUE.Business.Csi
{
    public class CsiApi
    {
        protected CsiPort _port;
        /// <summary>
        /// Copied from the port once in the constructor; every switch below reads this copy rather
        /// than the port's current side.
        /// </summary>
        private PortSide _portSide;
        /// <summary>
        /// Built over the transport that is active on the chip at construction time.
        /// </summary>
        private APhyAppApi _api;

        public CsiApi(CsiPort port)
        {
            _port = port;

            _portSide = _port.Side;

            _api = new APhyAppApi(_port.Chip.ActiveTransport);
        }

        /// <summary>
        /// An Rx side port starts the chip's CSI source, a Tx side port starts the sink selected by
        /// its Id, and any other side sends nothing.
        /// </summary>
        public void StartCsi()
        {
            switch (_portSide)
            {
                case PortSide.RxSide:
                    _api.CsiSrcStart(_port.Chip.Address);
                    break;
                
                case PortSide.TxSide:
                    _api.CsiSnkStart(_port.Chip.Address, (byte)_port.Id);
                    break;
            }
        }

        public CsiStateEnum GetCsiSrcState()
        {
            switch (_portSide)
            {
                case PortSide.RxSide:
                    return _api.CsiSrcGetStateCommand(_port.Chip.Address);

                default:
                    throw new Exception(string.Format("Failed to read CSI State. Unsupported CSI Port Side {0}", _portSide));
            }
        }

        /// <summary>
        /// Sends the source state for the chip without checking this port's side.
        /// </summary>
        public void SetCsiSrcState(CsiStateEnum state)
        {
            _api.CsiSrcSetState(_port.Chip.Address, state);
        }

        public IDictionary<CsiStateEnum, CsiSnkBlockBitmaskEnum> GetCsiSnkState()
        {
            switch (_portSide)
            {
                case PortSide.TxSide:
                    // The sink state query takes a one-bit block mask built from the port Id: Id 2
                    // gives 1 << 2 = 4. Ids 0 to 7 each give one set bit; Id 8 gives 256, which
                    // the byte cast truncates to 0.
                    return _api.CsiSnkGetState(_port.Chip.Address, (CsiSnkBlockBitmaskEnum)(byte)(1 << _port.Id));

                default:
                    throw new Exception(string.Format("Failed to read Port State. Unsupported CSIPort Side {0}", _portSide));
            }
        }

        /// <summary>
        /// Unlike GetCsiSnkState, the caller supplies the block mask, so it is not derived from
        /// this port's Id.
        /// </summary>
        public void SetCsiSnkState(CsiSnkBlockBitmaskEnum blockId, CsiStateEnum state)
        {
            _api.CsiSnkSetState(_port.Chip.Address, blockId, state);
        }

        /// <summary>
        /// Both sides copy the same five fields from their PHY read into a new settings object; a
        /// port of any other side gets null.
        /// </summary>
        public CsiPortSettings GetCsiPortSettings()
        {
            switch (_portSide)
            {
                case PortSide.TxSide:
                    var result = _api.CsiSnkReadPhyParams(_port.Chip.Address, (byte)_port.Id);

                    return new CsiPortSettings
                    {
                        IfWidth = result.IfWidth,
                        PhyType = result.PhyType,
                        NumberOfLanes = result.NumberOfLanes,
                        LaneSpeed = result.LaneSpeed,
                        PinMappings = result.Mappings,
                    };

                case PortSide.RxSide:
                    var src = _api.CsiSrcReadPhyParams(_port.Chip.Address);

                    return new CsiPortSettings
                    {
                        IfWidth = src.IfWidth,
                        PhyType = src.PhyType,
                        NumberOfLanes = src.NumberOfLanes,
                        LaneSpeed = src.LaneSpeed,
                        PinMappings = src.Mappings,
                    };

                default:
                    break;
            }

            return null;
        }

        /// <summary>
        /// Only LaneSpeed and NumberOfLanes are sent; PhyType, IfWidth and PinMappings in the
        /// settings are not written. A port of any other side writes nothing.
        /// </summary>
        public void SetCsiPortSettings(CsiPortSettings settings)
        {
            switch (_portSide)
            {
                case PortSide.RxSide:
                    _api.CsiSrcInitCfgPhy(_port.Chip.Address, settings.LaneSpeed, settings.NumberOfLanes);
                    break;
                
                case PortSide.TxSide:
                    _api.CsiSnkInitCfgPhy(_port.Chip.Address, (byte)_port.Id, settings.LaneSpeed, settings.NumberOfLanes);
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// Sides other than Tx and Rx yield an empty sequence instead of throwing.
        /// </summary>
        public IEnumerable<CounterInfo> GetCsiCounters()
        {
            switch (_portSide)
            {
                case PortSide.TxSide:
                    return _api.CsiSnkGetAllCounters(_port.Chip.Address, (byte)_port.Id);

                case PortSide.RxSide:
                    return _api.CsiSrcGetCounters(_port.Chip, (byte)_port.Id);

                default:
                    return Enumerable.Empty<CounterInfo>();
            }
        }

        public IEnumerable<CounterInfo> GetCsiSnkA2iCounters()
        {
            return _api.CsiSnkGetA2iCounters(_port.Chip.Address, (byte)_port.Id);
        }

        public void ResetCsiSrcCounters(bool reset)
        {
            _api.CsiSrcResetCounters(_port.Chip.Address, reset);
        }

        public void ResetCsiSnkAllCounters(bool reset)
        {
            _api.CsiSnkResetAllCounters(_port.Chip.Address, (byte)_port.Id, reset);
        }

        public void ResetCsiSnkA2iCounters(byte bitmap)
        {
            _api.CsiSnkResetA2iCounters(_port.Chip.Address, (byte)_port.Id, bitmap);
        }

        /// <summary>
        /// Only Tx side ports have VC mappings; Rx and Undefined sides throw
        /// InvalidOperationException, which VCRoutesManager.Refresh catches and logs.
        /// </summary>
        public IEnumerable<CsiVcRoutingInfo> ReadMappings()
        {
            if (_portSide == PortSide.RxSide || _portSide == PortSide.Undefined)
                throw new InvalidOperationException(string.Format("Unable to Read VC Mappings from CSI {0}", this._port));

            return _api.CsiSnkGetVcMappings(_port.Chip.Address, (byte)_port.Id);
        }

        /// <summary>
        /// Writes the whole mapping list for this sink port; VCRoutesManager.WriteAllRoutes places
        /// this call between the Configuration and Running states.
        /// </summary>
        public void WriteMapping(IEnumerable<CsiVcRoutingInfo> mapping)
        {
            _api.CsiSnkSetVcMappings(_port.Chip.Address, (byte)_port.Id, mapping);
        }

        public void CsiConfigVpg(VpgConfigurationBase config)
        {
            switch (_portSide)
            {
                case PortSide.TxSide:
                    // The config must be a VpgTxConfiguration here: any other type makes the as
                    // cast yield null and the ToNativeConfig call throw.
                    _api.CsiSnkConfigVPG(_port.Chip, (config as VpgTxConfiguration).ToNativeConfig());
                    break;
                
                case PortSide.RxSide:
                    var rxConfig = config as VpgRxConfiguration;
                    // A missing pattern falls back to the enum's default value before conversion
                    // to a byte, while a missing VC makes VC.Value throw
                    // InvalidOperationException.
                    var pattern = rxConfig.Pattern.GetValueOrDefault().ToByte();
                    _api.CsiSrcConfigVPG(_port.Chip, rxConfig.VC.Value, pattern, rxConfig.IsFullHD);

                    break;
            }
        }

        /// <summary>
        /// Returns null for a port whose side is neither Tx nor Rx.
        /// </summary>
        public VpgConfigurationBase CsiGetConfigVpg()
        {
            switch (_portSide)
            {
                case PortSide.TxSide:
                    return ReadTxVpgConfig();

                case PortSide.RxSide:
                    return ReadRxPpiConfig();
            }

            return null;
        }

        public void CsiStartVpg()
        {
            switch (_portSide)
            {
                case PortSide.TxSide:
                    _api.CsiSnkStartVPG(_port.Chip, (byte)_port.Id);
                    break;

                case PortSide.RxSide:
                    _api.CsiSrcStartVPG(_port.Chip);
                    break;
            }
        }

        public void CsiStopVpg()
        {
            switch (_portSide)
            {
                case PortSide.TxSide:
                    _api.CsiSnkStopVPG(_port.Chip, (byte)_port.Id);
                    break;

                case PortSide.RxSide:
                    _api.CsiSrcStopVPG(_port.Chip);
                    break;
            }
        }

        /// <summary>
        /// Unlike the start and stop methods, which do nothing for another side, this throws, and
        /// VpgManager.IsRunning turns that into null.
        /// </summary>
        public bool CsiGetVpgIsRunning()
        {
            switch (_portSide)
            {
                case PortSide.TxSide:
                    return _api.CsiSnkGetVpgIsRunning(_port.Chip, (byte)_port.Id);

                case PortSide.RxSide:
                    return _api.CsiSrcGetVpgIsRunning(_port.Chip);

                default:
                    throw new Exception(string.Format("Failed to read VPG IsRunning Status. Unsupported CSIPort Side {0}", _portSide));
            }
        }

        private VpgConfigurationBase ReadTxVpgConfig()
        {
            var config = _api.CsiSnkGetConfigVPG(_port.Chip, (byte)_port.Id);
            // Wraps the native VPG configuration read for this sink port into a VpgTxConfiguration
            // bound to the port.
            return new VpgTxConfiguration(_port, config);
        }

        private VpgConfigurationBase ReadRxPpiConfig()
        {
            // The tuple holds the pattern byte, the VC and the full HD flag in that order; the
            // pattern goes back through VpgPatternExtension.FromByte, mirroring the ToByte used
            // when writing in CsiConfigVpg.
            var result = _api.CsiSrcGetConfigVPG(_port.Chip);
            var pattern = result.Item1;
            var vc = result.Item2;
            var isFullHD = result.Item3;
            return new VpgRxConfiguration(_port, vc, VpgPatternExtension.FromByte(pattern), Convert.ToBoolean(isFullHD));
        }
    }
}
