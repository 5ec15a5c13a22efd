/*
 * Converts one received event message into display strings plus typed views, and every value is
 * computed once in the constructor. The record keeps a parsed notification only for payload id
 * 0x0002 with a 12-byte payload, so Notification stays null for all other events.
 */
namespace ValUE.Business
{
    public class APhyAppEventRecord
    {
        public APhyAppEventRecord(Privito.Communication.APhyApp.APhyAppEventMessage @event)
        {
            this.Timestamp = @event.Timestamp.ToString("dd.MM.yyyy HH:mm:ss.ffff");
            this.Process = @event.Process.ToString();
            this.Device = @event.Message.Header.Device.ToString("d");
            this.Id = @event.Message.Header.PayloadId.ToString("X4");
            // Only the low byte of the 16-bit payload id is kept for the enum, so for example
            // 0x0102 and 0x0002 both give event value 0x02.
            this.EventId = (Privito.Communication.APhy.Va70xxEventEnum)((byte)@event.Message.Header.PayloadId);
            this.Payload = Privito.Common.HexString.ToHex(@event.Message.Payload);
            // Any other id or payload length leaves Notification null, and the filters treat that
            // as a non-match for bitmap and block checks.
            this.Notification = @event.Message.Header.PayloadId == 0x0002 && @event.Message.Payload.Length == 12 ? new Privito.Discovering.APhyApp.NotificationEvent(@event.Message.Payload) : null;
            this.Details = Privito.Communication.APhyApp.APhyAppEventLogMessage.GetDetails(@event.Process, @event.Message);
        }

        public string Timestamp { get; }
        public string Process { get; }
        public string Device { get; }
        public string Id { get; }
        public Privito.Communication.APhy.Va70xxEventEnum EventId { get; }
        public string Payload { get; }
        public Privito.Discovering.APhyApp.NotificationEvent Notification { get; }
        public string Details { get; }
    }
}
