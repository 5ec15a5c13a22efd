/*
 * Formats a message from a format string and arguments.
 */
namespace Privito.Common.Logging
{
    public delegate string FormatMessageHandler(string format, params object[] args);
}
