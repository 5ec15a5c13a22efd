/*
 * Bit-flag status in a uint where zero is success and failures combine, for example 1 | 4 = 5 for
 * PCRC verify and malloc failures.
 */
using System;

namespace Privito.Communication.APhy;

[Flags]
public enum AcmpStatusEnum : uint
{
    ACMP_SUCCESS = 0,
    ACMP_PCRC_VERIFY_FAILED = 1 << 0,
    ACMP_MC_VERIFY_FAILED = 1 << 1,
    ACMP_MALLOC_FAILED = 1 << 2,
    ACMP_INIT_MUTEX_FAILED = 1 << 3,
    ACMP_DESTROY_MUTEX_FAILED = 1 << 4,
    ACMP_LOCK_MUTEX_FAILED = 1 << 5,
    ACMP_UNLOCK_MUTEX_FAILED = 1 << 6
}
