/*
 * Format text for verify failures: hex address, expected value, actual value.
 */
namespace Privito.Programming
{
    public static class ProgrammingMessages
    {
        public const string VerifyFailedAt = "Verify failed at addr 0x{0:X8}. Expected: {1}\n Actual: {2}";
    }
}
