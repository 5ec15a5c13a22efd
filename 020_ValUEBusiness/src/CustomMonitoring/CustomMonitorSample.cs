/*
 * Represents one captured frame for a chip: a timestamp, an ordered list of named fields, and
 * display names taken from the chip.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ValUE.Business.CustomMonitoring
{
    public class CustomMonitorSample
    {
        public CustomMonitorFieldCollection Fields { get; private set; } =
            new CustomMonitorFieldCollection();

        public CustomMonitorSample(Chip chip, DateTime timestamp)
        {
            Chip = chip;
            Timestamp = timestamp;
        }

        public Chip Chip { get; private set; }
        public DateTime Timestamp { get; private set; }

        public string PortName => Chip.CustomMonitoringPortName("-");

        public string DeviceName => Chip.Unit.Name;
        public string ChipName => Chip.Name;
    }

    public class CustomMonitorField
    {
        public string Name { get; set; }
        public double Value { get; set; }

        /// <summary>
        /// Value is NaN when the target was skipped, paused or failed to read or decode.
        /// </summary>
        public CustomMonitorField(string name, double value)
        {
            Name = name;
            Value = value;
        }
    }

    public class CustomMonitorFieldCollection : List<CustomMonitorField>
    {
        public CustomMonitorField this[string name]
        {
            // First throws InvalidOperationException when no field has the name; with duplicate
            // names the earliest field wins.
            get => this.First(x => x.Name == name);
        }
    }
}
