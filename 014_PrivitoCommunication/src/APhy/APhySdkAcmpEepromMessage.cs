/*
 * Adds one eeprom byte to the ACMP message header, written after the logical and physical bytes so
 * that reading and writing take the same order.
 */
using System.Collections.Generic;
using Privito.Common.Bytes;

namespace Privito.Communication.APhy
{
    public abstract class APhySdkAcmpEepromMessage : APhySdkAcmpMessage
    {

        public byte eeprom { get; set; }

        protected override void SerializeHeader(List<byte> bytes)
        {
            base.SerializeHeader(bytes);
            bytes.Add(eeprom);
        }

        protected override void DeserializeHeader(ByteReader reader)
        {
            base.DeserializeHeader(reader);
            eeprom = reader.ReadByte();
        }

    }
}
