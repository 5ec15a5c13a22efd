/*
 * An AggregateException that holds every failed attempt, with a message counting them, e.g. "All 3
 * attempts failed."
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Privito.Common
{
	public class RetryException : AggregateException
	{
        public RetryException(IEnumerable<Exception> attempts) : base(FormatMessage(attempts), attempts)
        {
        }

        private static string FormatMessage(IEnumerable<Exception> attempts)
        {
			return $"All {attempts.Count()} attempts failed.";
		}
    }
}
