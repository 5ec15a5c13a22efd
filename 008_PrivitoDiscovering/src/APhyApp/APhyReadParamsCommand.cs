/*
 * Reads one parameter of a port. Init sends the port and the parameter id as two bytes, and Value
 * decodes the eight reply bytes reserved by the base constructor as one ulong.
 */
using Privito.Common.Bytes;
using Privito.Communication.APhy;

namespace Privito.Discovering.APhyApp
{
    public class APhyReadParamsCommand : APhyAppCommand
    {
        #region Constructors

        public APhyReadParamsCommand()
            : base(HostCmdEnum.HOST_CMD_APHY_READ_PARAMS, 8) { }
        /// <summary>
        /// Chains to the parameterless constructor so that the command code and size are set in one
        /// place.
        /// </summary>
        public APhyReadParamsCommand(APhyPortEnum port, APhyReadParamsEnum param)
            : this()
            => Init(port, param);

        #endregion

        #region Public methods

        public void Init(APhyPortEnum port, APhyReadParamsEnum param) => Parameter = new byte[] { (byte)port, (byte)param };

        public ulong Value
        {
            get
            {
                CheckIsValid();
                return ByteConverter.ToUInt64(Data);
            }
        }

        #endregion
    }
}
