namespace ValUE.Common
{
    /// <summary>
    /// Enumeration of available ValUE that represents edition.
    /// </summary>
    public enum ValUEEdition
    {
        /// <summary>
        /// Default ValUE edition.
        /// </summary>
        Default = 0,

        /// <summary>
        /// APhy ValUE edition.
        /// </summary>
        APhy = 1,

        /// <summary>
        /// Cts ValUE edition.
        /// </summary>
        Cts = 2,

        /// <summary>
        /// RnD ValUE edition for internal use.
        /// </summary>
        RnD = 3
    }
}
