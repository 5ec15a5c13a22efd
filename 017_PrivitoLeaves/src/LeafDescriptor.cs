namespace Privito.Leaves {
    /// <summary>
    /// There is no equality override, so descriptors compare by reference whatever their Id and
    /// Name.
    /// </summary>
    public class LeafDescriptor {
        public byte Id { get; set; }

        public string Name { get; set; }

        /// <summary>Returns a string that represents the current object.</summary>
        /// <returns>A string that represents the current object.</returns>
        public override string ToString() {
            return $"{Name} (id={Id})";
        }
    }
}
