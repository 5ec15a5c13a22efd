namespace ValUE.ViewModels
{
    /// <summary>
    /// State of a particular ITreeNode.
    /// </summary>
    public enum TreeNodeState
    {
        /// <summary>
        /// Normal state without any popup.
        /// </summary>
        Normal = 0,
        /// <summary>
        /// Information state of the node.
        /// </summary>
        Info = 1,
        /// <summary>
        /// A notification in this state should be presented to the user.
        /// </summary>
        Warning = 2,
        /// <summary>
        /// A serious notification with a probably permanent effect.
        /// </summary>
        Error = 3,
    }

}
