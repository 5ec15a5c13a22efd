/*
 * A selectable graph object with a settable X and Y position, width and height.
 */
namespace ValUE.ViewModels
{
    public interface IGraphNode : IGraphObject
    {
        double XPos { get; set; }

        double YPos { get; set; }

        double NodeWidth { get; set; }

        double NodeHeight { get; set; }
    }
}
