/*
 * Reads the device's subscribed-event mask and turns it into event values. EventsCollection maps
 * each set bit to its event through a lookup table, and EventsBitmap exposes the raw flags. Both
 * getters check validity first and read a 32-bit value from Data, of which they keep only the low
 * byte.
 */
using System.Linq;
using System.Collections.Generic;
using Privito.Communication.APhy;
using Privito.Common.Bytes;

namespace Privito.Discovering.APhyApp
{
    public class GetRegisteredEventsCommand : APhyAppCommand
    {
        public GetRegisteredEventsCommand() : base(HostCmdEnum.HOST_CMD_GET_SUBS_EVENT, 4)
        {
        }

        /// <summary>
        /// Enumerates events that are subscribed in device
        /// </summary>
        public IEnumerable<Va70xxEventEnum> EventsCollection
        {
            get
            {
                CheckIsValid();

                // The table is rebuilt on every access, and only the flags listed in it can ever
                // appear in the result.
                var eventMap = new Dictionary<Va70xxEventBitmaskEnum, Va70xxEventEnum>
                {
                    { Va70xxEventBitmaskEnum.VA70XX_EVENTS_LL_POLICE_LOST_BIT, Va70xxEventEnum.VA70XX_EVENTS_LL_POLICE_LOST },
                    { Va70xxEventBitmaskEnum.VA70XX_EVENTS_LL_CRC_ERROR_BIT, Va70xxEventEnum.VA70XX_EVENTS_LL_CRC_ERROR },
                    { Va70xxEventBitmaskEnum.VA70XX_EVENTS_LL_GLOBAL_ERROR_BIT, Va70xxEventEnum.VA70XX_EVENTS_LL_GLOBAL_ERROR },
                    { Va70xxEventBitmaskEnum.VA70XX_EVENTS_DEVICE_IS_LOST_BIT, Va70xxEventEnum.VA70XX_EVENTS_DEVICE_IS_LOST },
                    { Va70xxEventBitmaskEnum.VA70XX_EVENTS_DOWNSTREAM_ERROR_BIT, Va70xxEventEnum.VA70XX_EVENTS_DOWNSTREAM_ERROR },
                    { Va70xxEventBitmaskEnum.VA70XX_EVENTS_FREQ_DEV_THRESHOLD_CROSSED_BIT, Va70xxEventEnum.VA70XX_EVENTS_FREQ_DEV_THRESHOLD_CROSSED }
                };
                // The 32-bit value is narrowed to its low byte before the cast, so any flag above
                // bit 7 is dropped.
                var eventsBitmap = (Va70xxEventBitmaskEnum)(byte)ByteConverter.ToUInt32(Data);

                // Where and Select are deferred, but the bitmap has already been captured, so
                // enumerating the result later does not read Data again. For example, a bitmap
                // with the CRC-error and device-lost bits set yields those two events.
                return eventMap.Where(i => eventsBitmap.HasFlag(i.Key)).Select(i => i.Value);
            }
        }

        private IEnumerable<Va70xxEventEnum> Parse()
        {
            var eventMap = new Dictionary<Va70xxEventBitmaskEnum, Va70xxEventEnum>
            {
                { Va70xxEventBitmaskEnum.VA70XX_EVENTS_LL_POLICE_LOST_BIT, Va70xxEventEnum.VA70XX_EVENTS_LL_POLICE_LOST },
                { Va70xxEventBitmaskEnum.VA70XX_EVENTS_LL_CRC_ERROR_BIT, Va70xxEventEnum.VA70XX_EVENTS_LL_CRC_ERROR },
                { Va70xxEventBitmaskEnum.VA70XX_EVENTS_LL_GLOBAL_ERROR_BIT, Va70xxEventEnum.VA70XX_EVENTS_LL_GLOBAL_ERROR },
                { Va70xxEventBitmaskEnum.VA70XX_EVENTS_DEVICE_IS_LOST_BIT, Va70xxEventEnum.VA70XX_EVENTS_DEVICE_IS_LOST },
                { Va70xxEventBitmaskEnum.VA70XX_EVENTS_DOWNSTREAM_ERROR_BIT, Va70xxEventEnum.VA70XX_EVENTS_DOWNSTREAM_ERROR },
            };
            var eventsBitmap = (Va70xxEventBitmaskEnum)(byte)ByteConverter.ToUInt32(Data);

            return eventMap.Where(i => eventsBitmap.HasFlag(i.Key)).Select(i => i.Value);
        }

        public Va70xxEventBitmaskEnum EventsBitmap
        {
            get
            {
                CheckIsValid();
                // This is the same narrowed value EventsCollection uses, returned without any
                // mapping.
                return (Va70xxEventBitmaskEnum)(byte)ByteConverter.ToUInt32(Data);
            }
        }
    }
}
