/*
 * Extension predicates that test an edition against one edition or a pair of editions by plain
 * equality.
 */
namespace ValUE.Common
{
    /// <summary>
    /// Edition checks used by the edition gates.
    /// </summary>
    public static class ValUEEditionExtensions
    {
        public static bool IsRnD(this ValUEEdition edition) => edition == ValUEEdition.RnD;

        public static bool IsAPhy(this ValUEEdition edition) => edition == ValUEEdition.APhy;

        public static bool IsCts(this ValUEEdition edition) => edition == ValUEEdition.Cts;

        /// <summary>
        /// True only for APhy and RnD, so Cts and Default give false.
        /// </summary>
        public static bool IsAPhyOrRnD(this ValUEEdition edition) => edition.IsAPhy() || edition.IsRnD();

        /// <summary>
        /// Compares with Default directly, since no IsDefault helper is declared here.
        /// </summary>
        public static bool IsDefaultOrRnD(this ValUEEdition edition) => edition == ValUEEdition.Default || edition.IsRnD();
    }
}
