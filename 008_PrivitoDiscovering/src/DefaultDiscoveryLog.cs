/*
 * Implements IDiscoveryLog by forwarding each error, warning and info call, with or without an
 * exception, to the logger that Logs.Get returns for the port name given at construction. The
 * caller-info attributes fill in the member name, file path and line number at each call site.
 * Those values are passed on unchanged, so log entries point at the calling code rather than at
 * this wrapper. The logger is looked up again on every call, and obsolete-member warnings are
 * suppressed for this code.
 */
namespace Privito.Discovering;

using System;
using System.Runtime.CompilerServices;
using Privito.Common;

#pragma warning disable CS0618

public class DefaultDiscoveryLog : IDiscoveryLog {

  /// <summary>
  /// Used as the key for Logs.Get on each call.
  /// </summary>
  public string PortName { get; }

  public DefaultDiscoveryLog(string port) {
    PortName = port;
  }

  public void Error(DiscoveryLogMessage message, [CallerMemberName] string? memberName = null, [CallerFilePath] string? filePath = null, [CallerLineNumber] int lineNumber = 0) {
    Logs.Get(PortName).Error(message, memberName, filePath, lineNumber);
  }

  /// <summary>
  /// The exception overloads pass ex through alongside the same caller information.
  /// </summary>
  public void Error(DiscoveryLogMessage message, Exception ex, [CallerMemberName] string? memberName = null, [CallerFilePath] string? filePath = null, [CallerLineNumber] int lineNumber = 0) {
    Logs.Get(PortName).Error(message, ex, memberName, filePath, lineNumber);
  }

  public void Warn(DiscoveryLogMessage message, [CallerMemberName] string? memberName = null, [CallerFilePath] string? filePath = null, [CallerLineNumber] int lineNumber = 0) {
    Logs.Get(PortName).Warn(message, memberName, filePath, lineNumber);
  }

  public void Warn(DiscoveryLogMessage message, Exception ex, [CallerMemberName] string? memberName = null, [CallerFilePath] string? filePath = null, [CallerLineNumber] int lineNumber = 0) {
    Logs.Get(PortName).Warn(message, ex, memberName, filePath, lineNumber);
  }

  public void Info(DiscoveryLogMessage message, [CallerMemberName] string? memberName = null, [CallerFilePath] string? filePath = null, [CallerLineNumber] int lineNumber = 0) {
    Logs.Get(PortName).Info(message, memberName, filePath, lineNumber);
  }

  public void Info(DiscoveryLogMessage message, Exception ex, [CallerMemberName] string? memberName = null, [CallerFilePath] string? filePath = null, [CallerLineNumber] int lineNumber = 0) {
    Logs.Get(PortName).Info(message, ex, memberName, filePath, lineNumber);
  }

}
