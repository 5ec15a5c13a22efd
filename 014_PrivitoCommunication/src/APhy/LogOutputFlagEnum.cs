/*
 * Output flags on separate bits, so STDOUT and FILE together make 3.
 */
namespace Privito.Communication.APhy;

public enum LogOutputFlagEnum : byte
{
    LOG_OUTPUT_NONE = 0,
    LOG_OUTPUT_STDOUT = 1 << 0,
    LOG_OUTPUT_FILE = 1 << 1
}
