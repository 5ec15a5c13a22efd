/*
 * Gathers discovery results for a chip on the mixed HIF1 path. Most values come through Hif1Api;
 * flash info and unique chip id come through HifApi only when the chip also offers VCP. All values
 * are written to the results together at the end.
 */
using System;

using Privito.Abstractions;
using Privito.Communication.Hif;
using Privito.Communication.Hif1;
using Privito.Discovering.Hif;
using Privito.Discovering.Hif1;

namespace Privito.Discovering
{
    public partial class ChipDiscoverer
    {
        void DiscoverMixedHif1(ChipDiscoveryResults results)
        {
            // Without VCP, hif stays null, so the null-conditional reads below fall back to
            // FlashInfo.Empty and ChipIdentity.Empty.
            var hif = Chip.IsMixedHif1WithVcp() ? new HifApi(Chip.GetActiveTransport()) : null;
            var hif1 = new Hif1Api(Chip.GetActiveTransport());

            var firmware = hif1.GetFirmwareInfoExtended(Chip);
            var flash = hif?.GetFlashInfo(Chip) ?? FlashInfo.Empty(Chip.Family);
            var vendorId = hif1.GetVendorId(Chip, false);
            var productType = ShowProductType
                ? hif1.GetProductType(Chip)
                : (ProductType?)null;

            // Only the two description strings go through Get, so their failures become null with
            // a warning; other failing reads propagate.
            var deviceDescriptionString = ShowDeviceDescriptionString
                ? Get(() => hif1.GetDeviceDescriptionString(Chip, false), "Failed to get Device Description String.")
                : null;

            var userDeviceDescriptionString = ShowUserDeviceDescriptionString
                  ? Get(() => hif1.GetUserDeviceDescriptionString(Chip, false), "Failed to get User Device Description String.")
                  : null;

            var chipId = hif?.GetUniqueChipId(Chip, false) ?? ChipIdentity.Empty;

            results
                .Set(c => c.Firmware, firmware)
                .Set(c => c.Flash, flash)
                .Set(c => c.VendorId, vendorId)
                .Set(c => c.ProductType, productType)
                .Set(c => c.DeviceDescriptionString, deviceDescriptionString)
                .Set(c => c.UserDeviceDescriptionString, userDeviceDescriptionString)
                .Set(c => c.UniqueChipId, chipId);
        }

        /// <summary>
        /// Runs reader and returns its value. On any exception it logs a warning under the chip's
        /// port name with the given message and returns default(TResult), such as null for a string
        /// or false for a bool.
        /// </summary>
        TResult Get<TResult>(Func<TResult> reader, string error)
        {
            TResult result = default;

            try
            {
                result = reader();
            }
            catch (Exception ex)
            {
                Logs.Get(Chip.GetPortName()).Warn(new DiscoveryLogMessage(error), ex);
            }

            return result;
        }
    }
}
