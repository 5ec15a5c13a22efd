/*
 * Runs commands on a Linux or Windows shell. It takes a password when one is expected, and Execute
 * returns an int plus output and error text.
 */
namespace Privito.Communication.Shells
{
    public interface IShell
    {
        ShellPlatform Platform { get; }
        bool IsPasswordExpected { get; }

        void SetPassword(string password);
        int Execute(string command, out string result, out string error);
    }

    public enum ShellPlatform
    {
        Linux,
        Windows
    }
}
