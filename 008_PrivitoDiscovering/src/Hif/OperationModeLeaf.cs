/*
 * Decodes the operation mode byte according to the remote chip family in Firmware and, for Engine
 * chips, the family of LocalFirmware. Rx chips use their own mapping. Engine chips paired with a
 * GeneralPurpose local device hand the data to GetOperationModeCommand. Everything else uses a
 * shared table in which value 5 again depends on the family.
 */
using Privito.Abstractions;
using Privito.Discovering.Hif1;
using Privito.Leaves;

namespace Privito.Discovering.Hif
{
    public class OperationModeLeaf : Leaf
    {
        public OperationModeLeaf()
            : base(LeafAddresses.OperationMode, 1)
        {
        }
        
        /// <summary>
        /// Consulted only when the remote family is Engine; if left null, it changes nothing.
        /// </summary>
        public IFirmware LocalFirmware { get; set; }

        protected override bool IsFirmwareSpecific => true;

        public OperationMode OperationMode
        {
            get
            {
                CheckIsValid();
                // Firmware is dereferenced without a null check, so it must be set before this
                // property is read.
                var chipFamily = Firmware.Family;
                switch (chipFamily)
                {
                    case ChipFamily.Engine:
                    {
                        if (LocalFirmware?.Family == ChipFamily.GeneralPurpose)
                        {
                            var direction = new GetOperationModeCommand() { Data = Data }.Mode;
                            return direction;
                        }

                        if (LocalFirmware?.Family == ChipFamily.Tpg)
                        {
                            // For cases like NquireSender, where the Engine is not in the chain, we use the Tpg family to get the right operation mode
                            chipFamily = ChipFamily.Tpg;
                        }

                        // Falls through to the shared table with either Engine or Tpg as the
                        // family.
                        break;
                    }
                    case ChipFamily.Rx:
                    {
                        switch (Data[0])
                        {
                            case 1:
                                return OperationMode.Default;
                            case 5:
                                return OperationMode.Fabric4K30Hz;
                            case 6:
                                return OperationMode.Speed4K30Hz;
                        }
                        // Rx values other than 1, 5 and 6 give NotAvailable; note that 1 means
                        // Default here but ForcedMute in the shared table.
                        return OperationMode.NotAvailable;
                    }
                }

                switch (Data[0])
                {
                    case 0:
                        return OperationMode.Default;
                    case 1:
                        return OperationMode.ForcedMute;
                    case 2:
                        return OperationMode.EdidThrough;
                    case 3:
                        return OperationMode.EdidEmulation;
                    case 4:
                        return OperationMode.DeviceSpecific;
                    case 5:
                    {
                        // Value 5 depends on the family: GeneralPurpose gives Speed4K30HzHdbaseT,
                        // Tpg gives Fabric4K30Hz, and an unchanged Engine or any other family
                        // gives NotAvailable.
                        switch (chipFamily)
                        {
                            case ChipFamily.GeneralPurpose:
                                return OperationMode.Speed4K30HzHdbaseT;
                            case ChipFamily.Tpg:
                                return OperationMode.Fabric4K30Hz;
                        }
                        return OperationMode.NotAvailable;
                    }
                }
                return OperationMode.NotAvailable;
            }
        }
    }
}
