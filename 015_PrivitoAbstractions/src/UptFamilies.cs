namespace Privito.Abstractions
{
    public static class UptFamilies
    {
        /// <summary>
        /// The families whose UPT leaves are offered to every user: generation 2, generation 3
        /// and VA6K, the default family.
        /// </summary>
        public static readonly ChipFamily[] Public = { ChipFamily.Dan, ChipFamily.Vs3K, ChipFamily.VA6K };
    }
}
