/*
 * Specializes the generic TBA-source view model for the AFE test-bus type and tags it as
 * TbaSourceAfe.
 */
namespace ValUE.ViewModels
{
    public class AfeIfTbasourceViewModel : TbaSourceViewModel<Business.Hif.TestBusForTbaSourceAfe>
    {
        public override Business.Hif.TbaSource Type => Business.Hif.TbaSource.TbaSourceAfe;

        /// <summary>
        /// Hands TbaSourceAfeDefault to the base constructor as its starting value.
        /// </summary>
        public AfeIfTbasourceViewModel() : base(Business.Hif.TestBusForTbaSourceAfe.TbaSourceAfeDefault) { }
    }
}
