namespace Tools.Mvvm
{
    /// <summary>
    /// A view model that takes items dropped on its view (e.g. files).
    /// </summary>
    public interface IDropable
    {
        void Add(object obj);
    }
}
