/*
 * Totals from one handling pass; idle means no clients or at most 2 RPS overall.
 */
namespace TordeNo.Core
{
    public struct HandlingStatus
    {
        public int CountOfClients;
        public int CommonRPS;

        public bool IsIdle => CountOfClients == 0 || CommonRPS <= 2;
    }
}
