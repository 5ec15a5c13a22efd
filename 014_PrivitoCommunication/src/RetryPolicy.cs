/*
 * A predicate that takes an exception and returns a bool decision about retrying.
 */
using System;

namespace Privito.Communication
{
    public delegate bool RetryPolicy(Exception ex);
}
