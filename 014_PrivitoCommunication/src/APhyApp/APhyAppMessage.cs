/*
 * Holds one complete A-PHY app message: an 8-byte header followed by exactly as many payload bytes
 * as the header's length field declares. The constructor splits the bytes and rejects any length
 * mismatch. The factory methods fill a fresh header through its setters, append the payload and
 * pass through that same constructor, so every message built here satisfies the length rule.
 * TryParse offers the same check without exceptions.
 */
using Privito.Common.Bytes;
using Privito.Communication.APhy;
using System;
using System.Linq;
namespace Privito.Communication.APhyApp
{
   public class APhyAppMessage
   {
      public byte[] Bytes { get; }
      public APhyAppMessageHeader Header { get; }
      public byte[] Payload { get; }

      public APhyAppMessage(byte[] bytes)
      {         
         // The caller's array is stored as given, while Header works on its own copy of the first
         // 8 bytes.
         Bytes = bytes ?? throw new ArgumentNullException(nameof(bytes));
         Header = new APhyAppMessageHeader(bytes);

         var payload = bytes.Skip(APhyAppMessageHeader.HeaderLength).ToArray();
         // For example, 10 bytes whose header declares 2 pass, but the same bytes declaring 3
         // throw.
         if ( Header.PayloadLength != payload.Length )
            throw new ArgumentException(
               $"Header payload length field is {Header.PayloadLength} but actual length is {payload.Length}.");

         Payload = payload;
      }

      public static APhyAppMessage CreateCommandRequest(byte device, ushort code, byte[] payload)
      {
         return CreateCommandRequest(device, 0, code, payload);
      }

      public static APhyAppMessage CreateCommandRequest(byte device, byte seq, ushort code, byte[] payload)
      {
         // The cast wraps lengths above 65535: a 65536-byte payload records 0, and the constructor
         // then rejects the mismatch. A null payload throws when its Length is read.
         var bytes = new APhyAppMessageHeader
         {
            Type = AppMsgTypeEnum.APP_MSG_COMMAND,
            Device = device,
            Status = HostStatusEnum.HOST_STATUS_SUCCESS,
            SeqNum = seq,
            PayloadId = code,
            PayloadLength = ( ushort ) payload.Length
         }.Bytes.Concat( payload );

         return new APhyAppMessage( bytes.ToArray() );
      }

      public static APhyAppMessage CreateCommandResponse(byte device, ushort code, byte[] payload)
      {
         return CreateCommandResponse(device, 0, code, payload);
      }

      public static APhyAppMessage CreateCommandResponse(byte device, byte seq, ushort code, byte[] payload)
      {
         return CreateCommandResponse(HostStatusEnum.HOST_STATUS_SUCCESS, device, seq, code, payload);
      }

      public static APhyAppMessage CreateCommandResponse(HostStatusEnum status, byte device, ushort code, byte[] payload)
      {
         return CreateCommandResponse(status, device, 0, code, payload);
      }

      public static APhyAppMessage CreateCommandResponse(HostStatusEnum status, byte device, byte seq, ushort code, byte[] payload)
      {
         // Responses carry the same command type as requests and differ only by the caller-chosen
         // status.
         var bytes = new APhyAppMessageHeader
         {
            Type = AppMsgTypeEnum.APP_MSG_COMMAND,
            Device = device,
            Status = status,
            SeqNum = seq,
            PayloadId = code,
            PayloadLength = ( ushort ) payload.Length
         }.Bytes.Concat( payload );

         return new APhyAppMessage( bytes.ToArray() );
      }

      public static APhyAppMessage CreateEvent(byte device, ushort code, byte[] payload)
      {
         // Event headers leave Version, Status and SeqNum at zero, because the new header starts
         // as all-zero bytes.
         var bytes = new APhyAppMessageHeader
         {
            Type = AppMsgTypeEnum.APP_MSG_EVENT,
            Device = device,            
            PayloadId = code,
            PayloadLength = ( ushort ) payload.Length
         }.Bytes.Concat( payload );

         return new APhyAppMessage( bytes.ToArray() );
      }

      public static bool TryParse( byte[] bytes, out APhyAppMessage message )
      {
         message = null;
         if ( !APhyAppMessageHeader.TryParse( bytes, out var header ) )
            return false;

         // Checking the total length first lets a mismatch return false instead of throwing inside
         // the constructor.
         if ( bytes.Length != APhyAppMessageHeader.HeaderLength + header.PayloadLength )
            return false;

         try
         {
            message = new APhyAppMessage( bytes );
            return true;
         }
         catch
         {
            return false;
         }
      }
   }
}
