namespace Tools.Scripting
{
    /// <summary>
    /// Marks a view that shows a script.
    /// </summary>
    public interface IScriptViewer
    {
    }
}
