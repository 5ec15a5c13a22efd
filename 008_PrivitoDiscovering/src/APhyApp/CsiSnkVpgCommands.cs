/*
 * Builds commands that configure, read back, start and stop the video pattern generator on the CSI
 * sink and on the CSI source, and commands that ask whether it runs. Sink configuration depends on
 * App.Version. From App_2_0_10 on, it carries idALL, vpg_vc_vcx, vpg_orientation and vpg_pkt_size;
 * older versions also carry vpg_hline_time, vpg_vfp_lines and vpg_bk_lines. CsiSnkConfigVpg writes
 * the fields and CsiSnkGetConfigVpg reads them in the same order, so both branch on the same
 * version test. Source configuration is three fixed bytes, read back by index.
 */
using System.Collections.Generic;
using System.Linq;
using Privito.Abstractions;
using Privito.Common;
using Privito.Common.Bytes;
using Privito.Communication;
using Privito.Communication.APhy;

namespace Privito.Discovering.APhyApp
{
    #region SINK
    public class CsiSnkConfigVpg : APhyAppCommand
    {
        public CsiSnkConfigVpg() : base(HostCmdEnum.Hst_VPG_CONFIG, 0)
        {
        }

        public CsiSnkConfigVpg(CyletraSnkVpgConfig_Backward config) : base(HostCmdEnum.Hst_VPG_CONFIG, 0)
        {
            Init(config);
        }

        /// <summary>
        /// The first three bytes are always idALL, vpg_vc_vcx and vpg_orientation. The version test
        /// then decides what follows: either only vpg_pkt_size at bytes 3 and 4 (5 bytes in all),
        /// or four two-byte fields as marked (11 bytes).
        /// </summary>
        public void Init(CyletraSnkVpgConfig_Backward config)
        {
            var params_list = new List<byte> { config.idALL, config.vpg_vc_vcx, config.vpg_orientation };
            // Any change to this threshold must also be made in DefaultSize and Config of
            // CsiSnkGetConfigVpg. Otherwise the reply is sized and parsed against the wrong
            // layout.
            if (App.Version >= APhyAppVersion.App_2_0_10)
            {
                params_list.AddRange(ByteConverter.GetBytes(config.vpg_pkt_size));                              //bytes 3,4
            }
            else
            {
                params_list.AddRange(ByteConverter.GetBytes(config.vpg_hline_time));                            //bytes 3,4
                params_list.AddRange(ByteConverter.GetBytes(config.vpg_vfp_lines));                             //bytes 5,6
                params_list.AddRange(ByteConverter.GetBytes(config.vpg_pkt_size));                              //bytes 7,8
                params_list.AddRange(ByteConverter.GetBytes(config.vpg_bk_lines));                              //bytes 9,10
            }
            Parameter = params_list.ToArray();
        }
    }

    public class CsiSnkGetConfigVpg : APhyAppCommand
    {
        public CsiSnkGetConfigVpg() : base(HostCmdEnum.Hst_VPG_GET_CONFIG)
        {
        }

        public CsiSnkGetConfigVpg(byte portId) : base(HostCmdEnum.Hst_VPG_GET_CONFIG)
        {
            Parameter = new[] { portId };
        }

        protected override bool IsAppSpecific => true;

        /// <summary>
        /// The reply size comes from this override, not from the constructor. It is 5 bytes from
        /// App_2_0_10 on and 11 before, matching the two layouts Init writes.
        /// </summary>
        protected override ushort DefaultSize 
        { 
            get 
            { 
                return App.Version >= APhyAppVersion.App_2_0_10 ? (ushort)5 : (ushort)11; 
            } 
        }

        public CyletraSnkVpgConfig_Backward Config
        {
            get
            {
                CheckIsValid();
                // ByteReader reads one field after another, and object initializers run in the
                // order written. The initializer order below must therefore match the byte order.
                var reader = new ByteReader(Data);
                CyletraSnkVpgConfig_Backward config;
                if (App.Version >= APhyAppVersion.App_2_0_10)
                {
                    // In this branch vpg_hline_time, vpg_vfp_lines and vpg_bk_lines keep their
                    // default values.
                    config = new CyletraSnkVpgConfig_Backward
                    {
                        idALL = reader.ReadByte(),                                                              //byte 0
                        vpg_vc_vcx = reader.ReadByte(),                                                         //byte 1
                        vpg_orientation = reader.ReadByte(),                                                    //byte 2
                        vpg_pkt_size = reader.ReadUInt16()                                                      //bytes 3,4
                    };
                }
                else
                {
                    config = new CyletraSnkVpgConfig_Backward
                    {
                        idALL = reader.ReadByte(),                                                              //byte 0
                        vpg_vc_vcx = reader.ReadByte(),                                                         //byte 1
                        vpg_orientation = reader.ReadByte(),                                                    //byte 2
                        vpg_hline_time = reader.ReadUInt16(),                                                   //bytes 3,4
                        vpg_vfp_lines = reader.ReadUInt16(),                                                    //bytes 5,6
                        vpg_pkt_size = reader.ReadUInt16(),                                                     //bytes 7,8
                        vpg_bk_lines = reader.ReadUInt16()                                                      //bytes 9,10
                    };
                }
                return config;
            }
        }
    }

    public class CsiSnkStartVpg : APhyAppCommand
    {
        public CsiSnkStartVpg(byte portId) : base(HostCmdEnum.Hst_VPG_START, 0)
        {
            Parameter = new[] { portId };
        }
    }

    public class CsiSnkStopVpg : APhyAppCommand
    {
        public CsiSnkStopVpg(byte portId) : base(HostCmdEnum.Hst_VPG_STOP, 0)
        {
            Parameter = new[] { portId };
        }
    }
    #endregion
    #region SOURCE

    public class CsiSrcConfigVpg : APhyAppCommand
    {
        /// <summary>
        /// Parameter is the virtual channel, the orientation byte, and 1 or 0 for isFullHD, in the
        /// order CsiSrcGetConfigVpg reads them back.
        /// </summary>
        public CsiSrcConfigVpg(byte virtualChannel, byte isHorizontal, bool isFullHD) : base(HostCmdEnum.Hst_CSI_SRC_CONFIG_VPG, 0)
        {
            Parameter = new[] { virtualChannel, isHorizontal, System.Convert.ToByte(isFullHD) };
        }
    }
    public class CsiSrcGetConfigVpg : APhyAppCommand
    {
        /// <summary>
        /// The 3-byte reply mirrors the config order: VC at byte 0, orientation at byte 1 and the
        /// full HD flag at byte 2.
        /// </summary>
        public CsiSrcGetConfigVpg() : base(HostCmdEnum.Hst_CSI_SRC_GET_CONFIG_VPG, 3)
        {
        }

        public byte Orientation
        {
            get
            {
                CheckIsValid();
                return Data[1];
            }
        }

        public byte VC
        {
            get
            {
                CheckIsValid();
                return Data[0];
            }
        }

        public byte IsFullHd
        {
            get
            {
                CheckIsValid();
                return Data[2];
            }
        }
    }
    public class CsiSrcStartVpg : APhyAppCommand
    {
        public CsiSrcStartVpg() : base(HostCmdEnum.Hst_CSI_SRC_START_VPG, 0)
        {
            Parameter = new byte[] { };                                 //no parameters
        }
    }

    public class CsiSrcStopVpg : APhyAppCommand
    {
        public CsiSrcStopVpg() : base(HostCmdEnum.Hst_CSI_SRC_STOP_VPG, 0)
        {
            Parameter = new byte[] { };                                 //no parameters
        }
    }
    #endregion
    public class CsiSnkGetVpgIsRunningStatus : APhyAppCommand
    {
        public CsiSnkGetVpgIsRunningStatus() : base(HostCmdEnum.Hst_CSI_SNK_GET_VPG_IS_RUNNING, 1)
        {

        }
        public CsiSnkGetVpgIsRunningStatus(byte portId) : base(HostCmdEnum.Hst_CSI_SNK_GET_VPG_IS_RUNNING, 1)
        {
            Parameter = new[] { portId };
        }
        /// <summary>
        /// Any nonzero first byte reads as true, following Convert.ToBoolean.
        /// </summary>
        public bool IsRunning
        {
            get
            {
                CheckIsValid();
                return System.Convert.ToBoolean(Data[0]);
            }
        }
    }
    public class CsiSrcGetVpgIsRunningStatus : APhyAppCommand
    {
        public CsiSrcGetVpgIsRunningStatus() : base(HostCmdEnum.Hst_CSI_SRC_GET_VPG_IS_RUNNING, 1)
        {
            Parameter = new byte[] { };                                 //no parameters
        }
        /// <summary>
        /// Reads byte 0 the same way as the sink status: nonzero means true.
        /// </summary>
        public bool IsRunning
        {
            get
            {
                CheckIsValid();
                return System.Convert.ToBoolean(Data[0]);
            }
        }
    }
}
