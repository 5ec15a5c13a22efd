/*
 * A byte-sized display choice: Tiles is 0 and Extended is implicitly 1.
 */
namespace ValUE.ViewModels.Monitoring
{
    public enum DisplayMode : byte
    {
        Tiles = 0,
        Extended
    }
}
