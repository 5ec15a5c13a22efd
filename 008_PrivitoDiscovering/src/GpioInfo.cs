/*
 * Turns a 32-bit GPIO bitmap into a list of the set bit positions, which PinIsActive then
 * searches.
 */
using System;
using System.Collections.Generic;

namespace Privito.Discovering
{
    public class GpioInfo
    {
        public uint Bitmap { get; private set; }

        private List<UInt32> _activePins = new List<UInt32>();

        public GpioInfo(uint bitmap)
        {
            Bitmap = bitmap;
            if (Bitmap != 0)
            {
                // Bit i set means pin i is active. For example, 0x5 gives pins 0 and 2, and a zero
                // bitmap leaves the list empty.
                for (int i = 0; i < 32; i++)
                {
                    if ((Bitmap >> i & 1) == 1)
                    {
                        _activePins.Add((uint)i);
                    }
                }
            }
        }

        public bool PinIsActive(uint pin)
        {
            return _activePins.Contains(pin);
        }

    }
}
