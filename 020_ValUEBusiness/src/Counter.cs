namespace ValUE.Business
{
    /// <summary>
    /// A named counter of a chip port; Value holds its last reading.
    /// </summary>
    public class Counter
    {
        public Counter(ChipPort port, string name)
        {
            Port = port;
            Name = name;
        }

        public ChipPort Port { get; }

        public string Name { get; }

        public double? Value { get; set; }

        /// <summary>
        /// Clears the value; true when the counter was reset.
        /// </summary>
        public virtual bool Reset()
        {
            Value = 0;
            return true;
        }

        public override string ToString() => $"{Name}: {Value}";
    }
}
