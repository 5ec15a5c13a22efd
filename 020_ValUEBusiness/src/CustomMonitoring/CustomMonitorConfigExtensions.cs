/*
 * Extension helpers for monitor target configs: extract a bit field from a raw 32-bit value, shift
 * one byte of a color string, and deep-copy any serializable object.
 */
using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

namespace ValUE.Business.CustomMonitoring
{
    public static class CustomMonitorConfigExtensions
    {
        /// <summary>
        /// Returns bits StartBit down to StopBit, right-aligned; for StartBit 7 and StopBit 4, 0xAB
        /// shifts left 24 to 0xAB000000, then right 28 to 0xA.
        /// </summary>
        public static uint ApplayMask(this CustomMonitorTargetConfig target, uint rawValue)
        {
            // The first shift drops every bit above StartBit, and the second keeps only the
            // field's width; because the value is a uint, zeros are shifted in.
            return rawValue << (31 - target.StartBit) >> (32 - (target.StartBit - target.StopBit + 1));
        }
        /// <summary>
        /// Changes the two hex digits at index 3 by adding 0x80, so "40" becomes "c0". In an
        /// unchecked context, "f0" wraps to "70".
        /// </summary>
        public static void PatchColor(this CustomMonitorTargetConfig target)
        {
            if (target.Color != null)
            {
                const int patchIndexInHex = 3;
                var patchByte = Convert.ToByte(target.Color.Substring(patchIndexInHex, 2).ToLower(), 16);
                patchByte += 128;
                target.Color = target.Color.Remove(patchIndexInHex, 2);
                // The new byte is written in lowercase hex and padded to two digits, so the string
                // length does not change.
                target.Color = target.Color.Insert(patchIndexInHex, Convert.ToString(patchByte, 16).PadLeft(2, '0'));
            }
        }
        /// <summary>
        /// Round-trips the whole object graph through BinaryFormatter, so every type it reaches
        /// must be serializable.
        /// </summary>
        public static T DeepCopy<T>(this T obj)
        {
            T copy = default;
            using (var ms = new MemoryStream())
            {
                var formatter = new BinaryFormatter();
                formatter.Serialize(ms, obj);
                ms.Seek(0, SeekOrigin.Begin);
                copy = (T)formatter.Deserialize(ms);
                ms.Close();
            }
            return copy;
        }
    }
}
