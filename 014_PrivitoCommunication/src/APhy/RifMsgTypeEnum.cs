/*
 * Byte message type codes with explicit values; declaration order differs from numeric order.
 */
namespace Privito.Communication.APhy;

public enum RifMsgTypeEnum : byte
{
    RIF_MSG_TYPE_MESSAGE = 0xA2,
    RIF_MSG_TYPE_LOG = 0xA1,
    RIF_MSG_TYPE_MULTIPLE_LOG = 0xA3,
    RIF_MSG_TYPE_LOG_WITH_TIMESTAMP = 0xAF,
}
