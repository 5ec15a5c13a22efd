namespace Tools.ViewModels
{
    /// <summary>
    /// Color names a view can bind to as brushes.
    /// </summary>
    public static class ColorStrings
    {
        public const string Red = "Red";
        public const string Blue = "Blue";
        public const string Green = "Green";
    }
}
