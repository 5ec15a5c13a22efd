namespace BuddyUpdater {
    /// <summary>Status of an update: Stage 0–4 is the step on the rail, 5 or more means done.</summary>
    public sealed class UpdateEvent {
        public int Stage { get; set; }
        public int Percent { get; set; }
        public string Title { get; set; }
        public string Detail { get; set; }
        /// <summary>Profile key of the detected unit, null until it is detected.</summary>
        public string Model { get; set; }
        public bool NeedsPowerCycle { get; set; }
    }
}
