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
        RnD = 3,

        /// <summary>
        /// Professional ValUE edition (plugins must be encrypted).
        /// </summary>
        Professional = 4,

        /// <summary>
        /// Spec verification ValUE edition (plugins must be encrypted).
        /// </summary>
        SpecVerification = 5
    }
}
