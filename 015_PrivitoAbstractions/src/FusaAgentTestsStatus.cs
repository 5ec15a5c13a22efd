/*
 * Test outcome by position: Pass is zero, Fail one, Expired two.
 */
namespace Privito.Abstractions
{
    public enum FusaAgentTestsStatus
    {
        Pass,
        Fail,
        Expired
    }
}
