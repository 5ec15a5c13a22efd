/*
 * Byte severities from ERROR 0 to TRACE 4; LOG_SEVERITY_MAX is 5.
 */
namespace Privito.Communication.APhy;

public enum LogSeverityEnum : byte
{
    LOG_SEVERITY_ERROR = 0,
    LOG_SEVERITY_WARN,
    LOG_SEVERITY_INFO,
    LOG_SEVERITY_DEBUG,
    LOG_SEVERITY_TRACE,
    LOG_SEVERITY_MAX
}
