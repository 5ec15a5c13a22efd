/*
 * Holds one CSI port's PHY parameters as filled by CsiApi.GetCsiPortSettings;
 * CsiApi.SetCsiPortSettings reads only LaneSpeed and NumberOfLanes from it.
 */
using System.Collections.Generic;
using Privito.Communication.APhy;
using ValUE.Business.Csi;

namespace ValUE.Business.Csi
{
    public class CsiPortSettings
    {
        public CsiPhyTypeEnum PhyType
        {
            get;
            set;
        }

        public CsiIfWidthEnum IfWidth
        {
            get;
            set;
        }

        public byte NumberOfLanes
        {
            get;
            set;
        }

        public ushort LaneSpeed
        {
            get;
            set;
        }

        /// <summary>
        /// Starts as an empty list, but the object initializers in CsiApi overwrite it with
        /// whatever the PHY read returned.
        /// </summary>
        public IEnumerable<KeyValuePair<byte, CsiPinMapEnum>> PinMappings
        {
            get;
            set;
        } = new List<KeyValuePair<byte, CsiPinMapEnum>>();
    }
}
