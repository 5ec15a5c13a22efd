/*
 * Bit-flag status in a ushort where zero, also named ACMP_STATUS_OK, is success and each failure
 * has its own bit from 1 << 0 to 1 << 13, so results combine; for example 1 << 3 | 1 << 6 = 72
 * means IO and lock failures together. HasFlag(NATIVE_SUCCESS) is true for every value, so test
 * success by comparing with zero.
 */
using System;

namespace Privito.Communication.APhy;

[Flags]
public enum NativeStatusEnum : ushort
{
    NATIVE_SUCCESS = 0,
    ACMP_STATUS_OK = NATIVE_SUCCESS,
    NATIVE_MALLOC_FAILED = 1 << 0,
    NATIVE_ADAPTER_LOAD_FAILED = 1 << 1,
    NATIVE_ADAPTER_OPEN_FAILED = 1 << 2,
    NATIVE_ADAPTER_IO_FAILED = 1 << 3,
    NATIVE_ADAPTER_CLOSE_FAILED = 1 << 4,
    NATIVE_INIT_MUTEX_FAILED = 1 << 5,
    NATIVE_LOCK_MUTEX_FAILED = 1 << 6,
    NATIVE_UNLOCK_MUTEX_FAILED = 1 << 7,
    NATIVE_DESTROY_MUTEX_FAILED = 1 << 8,
    NATIVE_ACMP_PCRC_VERIFY_FAILED = 1 << 9,
    NATIVE_ACMP_MC_VERIFY_FAILED = 1 << 10,
    NATIVE_INVALID_ARGUMENT = 1 << 11,
    NATIVE_MAX_POLLING_ATTEMPS_REACHED = 1 << 12,
    NATIVE_WAIT_FOR_RESPONSE_FAILED = 1 << 13
}
