/*
 * Asks for the lowest link quality level of a port and decodes the reply. The constructor reserves
 * four reply bytes, and the Level getter reads them back.
 */
using Privito.Communication.APhy;
using Privito.Common.Bytes;

namespace Privito.Discovering.APhyApp
{
    public class APhyGetLowestLinkQualityLevelCommand : APhyAppCommand
    {
        #region Constructors

        public APhyGetLowestLinkQualityLevelCommand()
            : base(HostCmdEnum.HOST_CMD_APHY_GET_LOWEST_LINK_QUALITY_LEVEL, 4) { }

        public APhyGetLowestLinkQualityLevelCommand(APhyPortEnum port)
            : this() => Init(port);

        #endregion

        #region Public methods

        public void Init(APhyPortEnum port) => Parameter = new[] { (byte)port };

        public LinkQualityLevelEnum Level
        {
            get
            {
                CheckIsValid();
                // The reply is read as a 32-bit number, but only its low byte survives the casts,
                // so 0x00000102 becomes level 2.
                return (LinkQualityLevelEnum)(byte)ByteConverter.ToUInt32(Data);
            }
        }
        
        #endregion
    }
}
