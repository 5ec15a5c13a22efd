namespace ValUE.Business
{
    /// <summary>
    /// Shared by the elements of one device-tree editing session; the elements carry their own
    /// changes (XDtsiProperty.HasChanges / CommitChanges).
    /// </summary>
    public class ChangesTracker
    {
    }
}
