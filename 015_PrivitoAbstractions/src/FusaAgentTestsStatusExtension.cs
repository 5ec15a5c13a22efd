/*
 * Turns a FusaAgentTestsStatus into its display label. Only Fail, Pass and Expired are handled,
 * and any other value throws NotSupportedException rather than yielding an empty string.
 */
namespace Privito.Abstractions
{
    public static class FusaAgentTestsStatusExtension
    {
        public static string GetDisplayName(this FusaAgentTestsStatus status)
        {
            switch (status)
            {
                case FusaAgentTestsStatus.Fail:
                    return "Fail";
                case FusaAgentTestsStatus.Pass:
                    return "Pass";
                case FusaAgentTestsStatus.Expired:
                    return "Expired";
                default:
                    throw new System.NotSupportedException($"{status} is not supported");
            }
        }
    }
}
