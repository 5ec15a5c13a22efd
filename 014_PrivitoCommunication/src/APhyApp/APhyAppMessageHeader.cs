/*
 * Reads and writes the fields of the 8-byte A-PHY app header in a private copy of those bytes.
 * Byte 0 holds version and type under the high- and low-nibble masks. Bytes 1 and 2 hold device
 * and status under the low-nibble mask. Byte 3 is the sequence number. Bytes 4–5 and 6–7 hold the
 * payload id and payload length, which ByteConverter handles as 16-bit values.
 */
using Privito.Common.Bytes;
using Privito.Communication.APhy;
using System;
using System.Linq;

namespace Privito.Communication.APhyApp
{
   public class APhyAppMessageHeader 
   {
      #region Consts
      const byte MOST_NIBBLE_MASK  = 0xF0;
      const byte LEAST_NIBBLE_MASK = 0x0F;

      public const int HeaderLength = 8;
      #endregion

      public byte[] Bytes { get; }

      public APhyAppMessageHeader()
         : this( new byte[HeaderLength] )
      {
      }

      public APhyAppMessageHeader( byte[] bytes )
      {
         if ( bytes == null )
            throw new ArgumentNullException( nameof( bytes ) );

         if ( bytes.Length < HeaderLength )
            throw new ArgumentException( $"Byte array of size {HeaderLength} or greater is expected. Actual: {bytes.Length}." );

         // Copies only the first 8 bytes, so setters never change the source array and any payload
         // bytes after the header are ignored.
         Bytes = bytes.Take( HeaderLength ).ToArray();
      }

      public byte Version
      {
         get => ( byte ) ByteConverter.ExtractField( Bytes[0], MOST_NIBBLE_MASK );
         set => Bytes[0] = ( byte ) ByteConverter.ApplyField( Bytes[0], value, MOST_NIBBLE_MASK );
      }

      public AppMsgTypeEnum Type
      {
         get => ( AppMsgTypeEnum ) ByteConverter.ExtractField( Bytes[0], LEAST_NIBBLE_MASK );
         // The enum is narrowed to a byte and applied under the low-nibble mask, sharing byte 0
         // with Version.
         set => Bytes[0] = ( byte ) ByteConverter.ApplyField( Bytes[0], ( byte ) value, LEAST_NIBBLE_MASK );
      }

      public byte Device
      {
         get => ( byte ) ByteConverter.ExtractField( Bytes[1], LEAST_NIBBLE_MASK );
         set => Bytes[1] = ( byte ) ByteConverter.ApplyField( Bytes[1], value, LEAST_NIBBLE_MASK );
      }

      public HostStatusEnum Status
      {
         get => ( HostStatusEnum ) ByteConverter.ExtractField( Bytes[2], LEAST_NIBBLE_MASK );
         set => Bytes[2] = ( byte ) ByteConverter.ApplyField( Bytes[2], ( byte ) value, LEAST_NIBBLE_MASK );
      }

      public byte SeqNum
      {
         get => Bytes[3];
         set => Bytes[3] = value;
      }

      public ushort PayloadId
      {
         get => ByteConverter.ToUInt16( Bytes, 4 );
         // Writes the value into Bytes at offset 4; PayloadLength does the same at offset 6.
         set => ByteConverter.CopyBytes( value, Bytes, 4 );      
      }

      public ushort PayloadLength
      {
         get => ByteConverter.ToUInt16( Bytes, 6 );
         set => ByteConverter.CopyBytes( value, Bytes, 6 );
      }

      public static bool TryParse(byte[] bytes, out APhyAppMessageHeader header)
      {
         header = null;
         // The null and short-array checks mirror the constructor's own guards, so the common
         // failures return false without throwing.
         if ( bytes == null || bytes.Length < HeaderLength )
            return false;

         try
         {
            header = new APhyAppMessageHeader( bytes );
            return true;
         }
         catch
         {
            return false;
         }
      }
   }
}
