/*
 * Builds the apply-patch command. The parameter is the port byte, then the element count, then
 * each 32-bit patch element in enumeration order.
 */
using System.Collections.Generic;
using System.Linq;
using Privito.Common.Bytes;
using Privito.Communication.APhy;

namespace Privito.Discovering.APhyApp
{
    public class ApplyPatchCommand : APhyAppCommand
    {
        #region Constructors

        public ApplyPatchCommand()
            : base(HostCmdEnum.HOST_CMD_APHY_APPLY_PATCH, 0) { }

        public ApplyPatchCommand(APhyPortEnum port, IEnumerable<uint> patchElements)
            : base(HostCmdEnum.HOST_CMD_APHY_APPLY_PATCH, 0) => Init(port, patchElements);

        #endregion

        #region Public methods

        public void Init(APhyPortEnum port, IEnumerable<uint> patchElements)
        {
            // The count is narrowed to one byte, so only its low 8 bits are sent: 300 elements
            // give 44. patchElements is enumerated twice, once to count and once to copy.
            var data = new List<byte>
            {
                (byte)port,
                (byte)patchElements.Count()
            };
            foreach (var e in patchElements)
            {
                data.AddRange(ByteConverter.GetBytes(e));
            }

            Parameter = data.ToArray();
        }

        #endregion
    }
}
