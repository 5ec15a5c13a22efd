namespace ValUE.ViewModels
{
    /// <summary>
    /// Represents a progress bar item in OperationBarViewModel list.
    /// </summary>
    public class ProgressItem
    {
        /// <summary>
        /// Gets or sets the name of the progress bar item.
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// Gets or sets the process value.
        /// </summary>
        public int Progress { get; set; }
        /// <summary>
        /// Gets or sets the visual state of the progress bar item.
        /// </summary>
        public OperationProgressStates OperationState { get; set; }

        /// <summary>
        /// Converts the value of the progress bar item into a string.
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // Default shows the raw percentage, for example "Build 42%"; Failure and Success
            // replace the number with a word, as in "Build Failed".
            return OperationState switch
            {
                OperationProgressStates.Default => $"{Name} {Progress}%",
                OperationProgressStates.Failure => $"{Name} Failed",
                OperationProgressStates.Success => $"{Name} Succeeded",
                _ => base.ToString(),
            };
        }
    }
}
