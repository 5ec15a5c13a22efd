/*
 * Two payload types: one carries an untyped, settable entity, and one is empty.
 */
namespace ValUE.ViewModels
{
    public class UpdateToolBar
    {
        public object Entity { get; set; }
    }

    public class UpdateGraph
    {
    }
}
