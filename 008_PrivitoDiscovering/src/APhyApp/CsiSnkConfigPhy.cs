/*
 * Builds host commands that configure the CSI physical layer and parses the replies that read it
 * back, for a sink port and for the source. Init methods pack the arguments into Parameter, while
 * the read commands expose getters over the reply Data. Each getter calls CheckIsValid before it
 * indexes the reply. Sink and source replies are read the same way: type at byte 0, interface
 * width at byte 1, per-lane pin mappings from byte 2, lane speed at bytes 7 and 8, and lane count
 * at byte 9.
 */
using System.Collections.Generic;
using System.Linq;
using Privito.Abstractions;
using Privito.Common.Bytes;
using Privito.Communication;
using Privito.Communication.APhy;
using Privito.Regs;

namespace Privito.Discovering.APhyApp
{
  public class CsiSnkInitCfgPhyCommand : APhyAppCommand
  {
    public CsiSnkInitCfgPhyCommand() : base(HostCmdEnum.Hst_CSI_SNK_INIT_CFG_PHY, 0)
    {
    }
    public CsiSnkInitCfgPhyCommand(byte portId, ushort laneSpeed, byte numberOfLanes) : base(HostCmdEnum.Hst_CSI_SNK_INIT_CFG_PHY, 0)
    {
      Init(portId, laneSpeed, numberOfLanes);
    }

    /// <summary>
    /// Parameter is the port id, then the lane speed bytes from ByteConverter, then the lane count.
    /// Calling Init again replaces the whole array.
    /// </summary>
    public void Init(byte portId, ushort laneSpeed, byte numberOfLanes)
    {
      var phyParams = ByteConverter.GetBytes(laneSpeed); 
      Parameter = new[] { portId }.Concat(phyParams).Concat(new[] { numberOfLanes }).ToArray();
    }
  }

  public class CsiSrcInitCfgPhyCommand : APhyAppCommand
  {
    public CsiSrcInitCfgPhyCommand() : base(HostCmdEnum.Hst_CSI_SRC_INIT_CFG_PHY, 0)
    {
    }
    public CsiSrcInitCfgPhyCommand(ushort laneSpeed, byte numberOfLanes) : base(HostCmdEnum.Hst_CSI_SRC_INIT_CFG_PHY, 0)
    {
      Init(laneSpeed, numberOfLanes);
    }

    /// <summary>
    /// Same layout as the sink version but without the leading port id, because this command takes
    /// no port.
    /// </summary>
    public void Init(ushort laneSpeed, byte numberOfLanes)
    {
      var phyParams = ByteConverter.GetBytes(laneSpeed); 
      Parameter = phyParams.Concat(new[] { numberOfLanes }).ToArray();
    }
  }

  public class CsiSnkReadPhyParamsCommand : APhyAppCommand
  {
    /// <summary>
    /// The 10 given to the base matches the reply bytes the getters below index, 0 through 9.
    /// </summary>
    public CsiSnkReadPhyParamsCommand(byte portId) : base(HostCmdEnum.Hst_CSI_SNK_READ_PHY_PARAMS, 10)
    {
      Parameter = new[] { portId };
    }

    public CsiSnkReadPhyParamsCommand() : base(HostCmdEnum.Hst_CSI_SNK_READ_PHY_PARAMS, 10)
    {
    }

    public CsiPhyTypeEnum PhyType
    {
      get
      {
        CheckIsValid();
        return (CsiPhyTypeEnum)Data[0];
      }
    }
    public CsiIfWidthEnum IfWidth
    {
      get
      {
        CheckIsValid();
        return (CsiIfWidthEnum)Data[1];
      }
    }

    public byte NumberOfLanes
    {
      get
      {
        CheckIsValid();
        return Data[9];
      }
    }

    public ushort LaneSpeed
    {
      get
      {
        CheckIsValid();
        // Takes bytes 7 and 8 of the reply with Skip and Take and decodes them with ByteConverter.
        return ByteConverter.ToUInt16(Data.Skip(7).Take(2).ToArray());
      }
    }

    /// <summary>
    /// This is an iterator, so CheckIsValid runs only when enumeration starts, not when the
    /// property is read. Lane i maps to Data[2 + i], and the loop bound re-reads NumberOfLanes from
    /// byte 9 on each pass. For example, 4 lanes yield keys 0 to 3 from bytes 2 through 5.
    /// </summary>
    public IEnumerable<KeyValuePair<byte, CsiPinMapEnum>> Mappings
    {
      get
      {
        CheckIsValid();
        const byte mappingOffset = 2; //CsiPinMapEnum 1 byte per mapping
        for (byte i = 0; i < NumberOfLanes; i++)
        {
          yield return new KeyValuePair<byte, CsiPinMapEnum>(i, (CsiPinMapEnum)Data[mappingOffset + i]);
        }
      }
    }
  }
  /// <summary>
  /// Reads the same ten-byte reply layout as CsiSnkReadPhyParamsCommand but sends no port id.
  /// </summary>
  public class CsiSrcReadPhyParamsCommand : APhyAppCommand
  {
    public CsiSrcReadPhyParamsCommand() : base(HostCmdEnum.Hst_CSI_SRC_READ_PHY_PARAMS, 10)
    {
    }

    public CsiPhyTypeEnum PhyType
    {
      get
      {
        CheckIsValid();
        return (CsiPhyTypeEnum)Data[0];
      }
    }
    public CsiIfWidthEnum IfWidth
    {
      get
      {
        CheckIsValid();
        return (CsiIfWidthEnum)Data[1];
      }
    }

    public byte NumberOfLanes
    {
      get
      {
        CheckIsValid();
        return Data[9];
      }
    }

    public ushort LaneSpeed
    {
      get
      {
        CheckIsValid();
        return ByteConverter.ToUInt16(Data.Skip(7).Take(2).ToArray());
      }
    }

    public IEnumerable<KeyValuePair<byte, CsiPinMapEnum>> Mappings
    {
      get
      {
        CheckIsValid();
        const byte mappingOffset = 2; //CsiPinMapEnum 1 byte per mapping
        for (byte i = 0; i < NumberOfLanes; i++)
        {
          yield return new KeyValuePair<byte, CsiPinMapEnum>(i, (CsiPinMapEnum)Data[mappingOffset + i]);
        }
      }
    }
  }
}
