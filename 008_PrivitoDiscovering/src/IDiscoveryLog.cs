/*
 * Logging sink for discovery messages at three levels, each with and without an attached
 * exception. The caller-info attributes make C# fill in the calling member name, source file path
 * and position at each call site. Callers therefore pass only the message and optional exception,
 * and passing those arguments explicitly replaces the filled-in values.
 */
using System.Runtime.CompilerServices;

namespace Privito.Discovering;

public interface IDiscoveryLog
{
    void Error(DiscoveryLogMessage message, [CallerMemberName] string? memberName = null, [CallerFilePath] string? filePath = null, [CallerLineNumber] int lineNumber = 0);
    void Error(DiscoveryLogMessage message, Exception ex, [CallerMemberName] string? memberName = null, [CallerFilePath] string? filePath = null, [CallerLineNumber] int lineNumber = 0);
    void Warn(DiscoveryLogMessage message, [CallerMemberName] string? memberName = null, [CallerFilePath] string? filePath = null, [CallerLineNumber] int lineNumber = 0);
    void Warn(DiscoveryLogMessage message, Exception ex, [CallerMemberName] string? memberName = null, [CallerFilePath] string? filePath = null, [CallerLineNumber] int lineNumber = 0);
    void Info(DiscoveryLogMessage message, [CallerMemberName] string? memberName = null, [CallerFilePath] string? filePath = null, [CallerLineNumber] int lineNumber = 0);
    void Info(DiscoveryLogMessage message, Exception ex, [CallerMemberName] string? memberName = null, [CallerFilePath] string? filePath = null, [CallerLineNumber] int lineNumber = 0);
}
