/*
 * Byte output indexes: stdout 0, file 1; LOG_OUTPUT_ID_MAX is 2.
 */
namespace Privito.Communication.APhy;

public enum LogOutputIdEnum : byte
{
    LOG_OUTPUT_ID_STDOUT = 0,
    LOG_OUTPUT_ID_FILE,
    LOG_OUTPUT_ID_MAX
}
