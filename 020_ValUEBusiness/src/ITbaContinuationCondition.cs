/*
 * Answers, each time it is asked, whether a TBA run should keep going.
 */
namespace ValUE.Business
{
    public interface ITbaContinuationCondition
    {
        bool KeepRunning();
    }
}
