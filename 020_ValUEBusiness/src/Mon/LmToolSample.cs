/*
 * Holds one sample: its creation time and the values read, any of which may be null.
 */
using System;
using System.Collections.Generic;

namespace ValUE.Business.Mon
{
    public class LmToolSample
    {
        public DateTime Timestamp { get; } = DateTime.Now;

        public List<uint?> Values { get; set; } = new List<uint?>();
    }
}
