/*
 * Holds one lane's id and its pin mapping, and turns the mapping into the label text the view
 * shows.
 */
#region Imports

using Privito.Communication.APhy;

#endregion

namespace ValUE.ViewModels {
    public class CsiLanePinMappingViewModel : ViewModelBaseExtended {    

        public CsiLanePinMappingViewModel(byte id, CsiPinMapEnum mapping) {
            Id = id;
            Mapping = mapping;
        }

        public byte Id { get; private set; }

        /// <summary>
        /// Mapping has a public setter but raises no change notification, so bound views keep the
        /// old label after it changes.
        /// </summary>
        public CsiPinMapEnum Mapping { get; set; }
        public string MappingDisplayValue {
            get {
                // Each of the eight listed values maps to a fixed label, for example CPhyAcb gives
                // "C-PHY ACB". Any other value makes the getter throw InvalidOperationException,
                // so a new enum member needs a case here before it is displayed.
                switch (Mapping) {
                    case CsiPinMapEnum.CPhyAbc:
                        return "C-PHY ABC";
                    case CsiPinMapEnum.CPhyAcb:
                        return "C-PHY ACB";
                    case CsiPinMapEnum.CPhyBac:
                        return "C-PHY BAC";
                    case CsiPinMapEnum.CPhyBca:
                        return "C-PHY BCA";
                    case CsiPinMapEnum.CPhyCab:
                        return "C-PHY CAB";
                    case CsiPinMapEnum.CPhyCba:
                        return "C-PHY CBA";
                    case CsiPinMapEnum.DPhyNp:
                        return "D-PHY NP";
                    case CsiPinMapEnum.DPhyPn:
                        return "D-PHY PN";
                    default:
                        throw new System.InvalidOperationException($"CsiPinMapEnum {Mapping} is not supported");
                }
            }
        }
    }
}
