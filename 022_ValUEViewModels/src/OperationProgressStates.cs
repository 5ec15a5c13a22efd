/*
 * Outcome of an operation: Default is 0, then Success is 1 and Failure is 2 by implicit numbering.
 */
namespace ValUE.ViewModels
{
    public enum OperationProgressStates
    {
        Default = 0,
        Success,
        Failure
    }
}
