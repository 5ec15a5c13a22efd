/*
 * Turns A-PHY app messages into log lines, with one class each for requests, responses and events.
 * Each class has a short form and a long form. The short form decodes header fields and the
 * payload, while the long form hex-dumps the whole raw message, and ToString returns the long
 * form. The event short form adds text from GetDetails. GetDetails decodes notification, FuSa
 * hardware and FuSa software events from their fixed payload layouts. For notifications it uses
 * converterMap to turn the bitmap into names chosen by the notifying block and, for clock blocks,
 * by the process.
 */
using Privito.Common;
using Privito.Communication.APhy;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Privito.Communication.APhyApp
{
   public abstract class APhyAppLogMessage
   {      
      public APhyAppId App { get; }
      public APhyAppMessage Message { get; }

      public APhyAppLogMessage(APhyAppId app, APhyAppMessage message)
      {
         App = app;
         Message = message ?? throw new ArgumentNullException(nameof(message));
      }

      public abstract string ToShortString();

      public abstract string ToLongString();

      public override string ToString()
      {
         return ToLongString();
      }

      protected string FormatApp()
      {
         // The pad width is wider when the app id carries a cluster, so the following columns line
         // up. PadRight never truncates, so a longer text only shifts them.
         var formatPad = App.Cluster.HasValue ? 29 : 24;
         return $"App {App}.".PadRight(formatPad);
      }

      protected string FormatDevice()
      {
         // Pads the device column to seven characters; a longer value is not cut.
         return $"Dev {Message.Header.Device}.".PadRight(7);
      }
   }
   
   public class APhyAppRequestLogMessage : APhyAppLogMessage
   {
      public APhyAppRequestLogMessage(APhyAppId app, APhyAppMessage message)
         : base(app, message)
      {
      }

      public override string ToShortString()
      {
         // The command id is printed as four hex digits and also cast to HostCmdEnum; an id with
         // no enum member prints as its number.
         return 
            $"A-PHY Request.  {FormatApp()} {FormatDevice()}" +
            $" Cmd {Message.Header.PayloadId:X4} {(HostCmdEnum)Message.Header.PayloadId}." +
            $" Size {Message.Header.PayloadLength}." +
            $" Data {Common.HexString.ToHex(Message.Payload, string.Empty)}.";
      }

      public override string ToLongString()
      {         
         return $"A-PHY Request.  {FormatApp()} {FormatDevice()} Data {HexString.ToHex(Message.Bytes, string.Empty)}.";
      }      
   }

   public class APhyAppResponseLogMessage : APhyAppLogMessage
   {
      public APhyAppResponseLogMessage(APhyAppId app, APhyAppMessage message)
         : base(app, message)
      {
      }

      public override string ToShortString()
      {
         // A zero status shows size and payload; any other status replaces them with only the
         // status value.
         var data = ((byte)Message.Header.Status == 0)
                  ? $"Size {Message.Header.PayloadLength}. Data {HexString.ToHex(Message.Payload, string.Empty)}."
                  : $"Status {Message.Header.Status}.";

         return
            $"A-PHY Response. {FormatApp()} {FormatDevice()}" +
            $" Cmd {Message.Header.PayloadId:X4} {(HostCmdEnum)Message.Header.PayloadId}. {data}";
      }

      public override string ToLongString()
      {         
         return $"A-PHY Response. {FormatApp()} {FormatDevice()} Data {HexString.ToHex(Message.Bytes, string.Empty)}.";
      }
   }

   public class APhyAppEventLogMessage : APhyAppLogMessage
   {
      public APhyAppEventLogMessage(APhyAppId app, APhyAppMessage message)
         : base(app, message)
      {
      }

      public override string ToShortString()
      {
         var data = ((byte)Message.Header.Status == 0)
                  ? $"Size {Message.Header.PayloadLength}. Data {HexString.ToHex(Message.Payload, string.Empty)}. Details {GetDetails(App.Process, Message)}."
                  : $"Status {Message.Header.Status}.";

         return
            $"A-PHY Event.    {FormatApp()} {FormatDevice()}" +
            $" Evt {Message.Header.PayloadId:X4} {((Va70xxEventEnum)(byte)Message.Header.PayloadId)}. {data}";
      }

      public override string ToLongString()
      {
         return $"A-PHY Event.    {FormatApp()} {FormatDevice()} Data {HexString.ToHex(Message.Bytes, string.Empty)}.";
      }

      public static string GetDetails(CyletraProcIdEnum process, APhyAppMessage message)
      {
         var output = new System.Text.StringBuilder();
         var type = (Va70xxEventEnum)(byte)message.Header.PayloadId;
         output.Append( ToText( type ) );

         // A notification payload must be exactly 12 bytes: block word at offset 0, sequence
         // number at 4 and bitmap at 8. Only the block word's low byte is used. Payloads of any
         // other length get just the event name.
         if ( type == Va70xxEventEnum.VA70XX_EVENT_NOTIFICATION_RECV && message.Payload.Length == 12)
         {
            var block  = (BLOCK_ID_Enum)(byte)Common.Bytes.ByteConverter.ToUInt32(message.Payload);
            var seqnum = Common.Bytes.ByteConverter.ToUInt32(message.Payload, 4);
            var bitmap = Common.Bytes.ByteConverter.ToUInt32(message.Payload, 8);
            output.Append( $": {ToText(block)} #{seqnum} {bitmap:X8}" );

            // identify notification type
            if ( converterMap.ContainsKey(block) )
            {
               // Blocks without an entry in converterMap print no bracketed decoding.
               output.Append( $" ({converterMap[block](bitmap, process)})" );
            }
         }
         else if ( type == Va70xxEventEnum.VA70XX_EVENT_FUSA_HW_EVT && message.Payload.Length == 2 )
         {
            // Only a first byte of exactly 1 reads as NormalState; every other value reads as
            // NotNormalState.
            var state  = message.Payload[0] == 1 ? "NormalState" : "NotNormalState";
            var device = (Va70xxDeviceIdEnum)message.Payload[1];
            output.Append( $": {state} {device}" );
         }
         else if ( type == Va70xxEventEnum.VA70XX_EVENT_FUSA_SW_EVT && message.Payload.Length == 2 )
         {
            var swType = (FusaSwEventTypeEnum)message.Payload[0];
            var device = (Va70xxDeviceIdEnum)message.Payload[1];
            output.Append( $": {swType} {device}" );
         }

         return output.ToString();
      }

      public static string GetBitmapString<T>(uint value)
         where T : Enum
      {
         return GetBitmapString<T>(value, string.Empty);
      }

      public static string GetBitmapString<T>(uint value, string replace)
         where T : Enum
      {
         // Casts the raw value to T, turns each flag from GetFlags into its name, strips the given
         // text from every name and joins the names with "|". Replace removes every occurrence of
         // that text, not just a leading prefix.
         var flags = ((T)Enum.ToObject(typeof(T), value)).GetFlags().Select(x => x.ToString()).ToArray();
         // A null, empty or whitespace replace text leaves the names untouched.
         if (!string.IsNullOrWhiteSpace(replace))
         {
            for (int i = 0; i < flags.Length; i++)
            {
               flags[i] = flags[i].Replace(replace, string.Empty);
            }
         }

         return string.Join("|", flags);
      }

      private static string ToText( Va70xxEventEnum type )
      {
         // Removes the event prefix so the log shows a short name; values without an enum member
         // print as numbers.
         return type.ToString().Replace("VA70XX_EVENT_", string.Empty);
      }

      private static string ToText(BLOCK_ID_Enum type)
      {
         return type.ToString().Replace("BLOCK_ID_", string.Empty);
      }
      /// <summary>
      /// Maps each block to a bitmap decoder that also takes the process. MNG reads the bitmap as a
      /// single id rather than flags. RCLK picks its flag enum by whether the process is a Va7044.
      /// The CSI and SPI entries keep their full flag names.
      /// </summary>
      private static readonly Dictionary<BLOCK_ID_Enum, Func<uint, CyletraProcIdEnum, string>> converterMap = new Dictionary<BLOCK_ID_Enum, Func<uint, CyletraProcIdEnum, string>>
      {
         {BLOCK_ID_Enum.BLOCK_ID_MNG, (bmp, proc) => ((MNG_NOTIFICATION_ID_Enum) bmp).ToString()},
         {BLOCK_ID_Enum.BLOCK_ID_SERDES, (bmp, _) => GetBitmapString<APhyNofiticationBitmaskEnum>(bmp, "APHY_")},
         {BLOCK_ID_Enum.BLOCK_ID_MSIO, (bmp, _) => GetBitmapString<MsioNotifyBitmaskEnum>(bmp, "MSIO_BITMASK_")},
         {BLOCK_ID_Enum.BLOCK_ID_BIST, (bmp, _) => GetBitmapString<BistNotifyBitmaskEnum>(bmp, "BIST_")},
         {BLOCK_ID_Enum.BLOCK_ID_RCLK, (bmp, proc) => proc.IsVa7044() ? GetBitmapString<Rclk7044NotificationBitmaskEnum>(bmp, "RCLK_BITMASK_") : GetBitmapString<Rclk7031NotificationBitmaskEnum>(bmp, "RCLK_BITMASK_")},
         {BLOCK_ID_Enum.BLOCK_ID_CSI_SNK, (bmp, _) => GetBitmapString<CsiSnkNotifyBitmaskEnum>(bmp)},
         {BLOCK_ID_Enum.BLOCK_ID_CSI_SRC, (bmp, _) => GetBitmapString<CsiSrcNotifyBitmaskEnum>(bmp)},
         {BLOCK_ID_Enum.BLOCK_ID_CSI_SNK_PHY, (bmp, _) => GetBitmapString<CsiSnkPhyNotifyBitmaskEnum>(bmp)},
         {BLOCK_ID_Enum.BLOCK_ID_CSI_SRC_PHY, (bmp, _) => GetBitmapString<CsiSrcPhyNotifyBitmaskEnum>(bmp)},
         {BLOCK_ID_Enum.BLOCK_ID_SPI, (bmp, _) => GetBitmapString<SpiNotifyBitmaskEnum>(bmp)},
      };
   }
}
