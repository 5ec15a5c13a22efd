namespace Privito.Programming
{
    /// <summary>
    /// Static Programming options
    /// </summary>
    public static class ProgrammingOptions
    {
        /// <summary>
        /// Erase timeout in ms
        /// </summary>
        public static int SilEraseTimout { get; set; } = 3000;
    }
}
