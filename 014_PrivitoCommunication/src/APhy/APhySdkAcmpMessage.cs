/*
 * Adds the logical and physical bytes to the shared message header, after the version and function
 * name written by the base class. Reading also calls the base first, so the fields come back in
 * the order they were written.
 */
using System.Collections.Generic;
using Privito.Common.Bytes;

namespace Privito.Communication.APhy
{
    public abstract class APhySdkAcmpMessage : APhySdkMessage
    {

        public byte logical { get; set; }

        public byte physical { get; set; }

        protected override void SerializeHeader(List<byte> bytes)
        {
            base.SerializeHeader(bytes);
            bytes.Add(logical);
            bytes.Add(physical);
        }

        protected override void DeserializeHeader(ByteReader reader)
        {
            base.DeserializeHeader(reader);
            logical = reader.ReadByte();
            physical = reader.ReadByte();
        }

    }
}
