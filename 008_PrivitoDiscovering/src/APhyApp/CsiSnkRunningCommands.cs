/*
 * Commands that start the CSI sink and source and that set or read their run state. Set commands
 * pack enum values as single bytes into Parameter. The sink state reply is four bytes, which
 * States turns into a dictionary.
 */
using Privito.Communication.APhy;

namespace Privito.Discovering.APhyApp
{
    public class CsiSnkStartCommand : APhyAppCommand
    {
        public CsiSnkStartCommand() : base(HostCmdEnum.Hst_CSI_SNK_START, 0)
        {
        }

        /// <summary>
        /// Parameter holds only the port id.
        /// </summary>
        public CsiSnkStartCommand(byte portId) : base(HostCmdEnum.Hst_CSI_SNK_START, 0)
        {
            Parameter = new[] { portId };
        }
    }

    public class CsiSrcStartCommand : APhyAppCommand
    {
        public CsiSrcStartCommand() : base(HostCmdEnum.Hst_CSI_SRC_START, 0)
        {
        }
    }

    public class CsiSnkSetStateCommand : APhyAppCommand
    {
        public CsiSnkSetStateCommand(CsiSnkBlockBitmaskEnum csiblock, CsiStateEnum state) : base(HostCmdEnum.Hst_CSI_SNK_SET_STATE, 0)
        {
            // Parameter is the block bitmask byte followed by the state byte.
            Parameter = new[] { (byte)csiblock, (byte)state };
        }

        public CsiSnkSetStateCommand() : base(HostCmdEnum.Hst_CSI_SNK_SET_STATE, 0)
        {
        }
    }

    public class CsiSnkGetStateCommand : APhyAppCommand
    {
        public CsiSnkGetStateCommand() : base(HostCmdEnum.Hst_CSI_SNK_GET_STATE, 4)
        {
        }

        public CsiSnkGetStateCommand(CsiSnkBlockBitmaskEnum blockBitMask) : base(HostCmdEnum.Hst_CSI_SNK_GET_STATE, 4)
        {
            Init(blockBitMask);
        }

        public void Init(CsiSnkBlockBitmaskEnum blockBitMask)
        {
            Parameter = new[] { (byte)blockBitMask };
        }

        /// <summary>
        /// Byte i of the reply is read as the bitmask of blocks in state i, giving key
        /// (CsiStateEnum)i and value Data[i] for i from 0 to 3. Each read builds a new dictionary
        /// with four entries.
        /// </summary>
        public System.Collections.Generic.IDictionary<CsiStateEnum, CsiSnkBlockBitmaskEnum> States
        {
            get
            {
                CheckIsValid();
                var states = new System.Collections.Generic.Dictionary<CsiStateEnum, CsiSnkBlockBitmaskEnum>();
                const int blocksCount = 4;
                for (int i = 0; i < blocksCount; i++)
                {
                    states[(CsiStateEnum)(byte)i] = (CsiSnkBlockBitmaskEnum)Data[i];
                }
                return states;
            }
        }
    }
}
