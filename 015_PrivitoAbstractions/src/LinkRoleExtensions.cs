/*
 * Names a link role: Follower and Initiator show their enum member names, and every other value
 * shows "N/A".
 */
namespace Privito.Abstractions
{
    public static class LinkRoleExtensions
    {
        public static string GetDisplayName(this LinkRole role)
        {
            switch (role)
            {
                case LinkRole.Follower:
                    return $"{LinkRole.Follower}";

                case LinkRole.Initiator:
                    return $"{LinkRole.Initiator}";

                default:
                    return "N/A";
            }
        }
    }
}
