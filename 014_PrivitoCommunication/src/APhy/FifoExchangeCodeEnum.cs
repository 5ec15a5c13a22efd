/*
 * Int result codes counted from 0; the alias FIFO_EXCHANGE_SUCCESS is 0, so the member after it,
 * FIFO_EXCHANGE_INVALID_ARGS_E, continues at 1.
 */
namespace Privito.Communication.APhy;

public enum FifoExchangeCodeEnum
{
    FIFO_EXCHANGE_SUCCESS_E,
    FIFO_EXCHANGE_SUCCESS = FIFO_EXCHANGE_SUCCESS_E,
    FIFO_EXCHANGE_INVALID_ARGS_E,
    FIFO_EXCHANGE_ANOTHER_VCP_IN_PROGRESS_E,
    FIFO_EXCHANGE_IO_ERROR_E,
    FIFO_EXCHANGE_RESPONSE_TIMEOUT_E
}
