/*
 * Common members of graph items: a settable selection flag and a read-only title.
 */
namespace ValUE.ViewModels
{
    public interface IGraphObject
    {
        bool IsSelected { get; set; }
        string Title { get; }
    }
}
