/*
 * Searches an exception tree by first flattening it into a depth-first, pre-order list. The
 * Contains overloads run a type test, a predicate or both against every entry of that list.
 * Flatten builds the list eagerly, so each Contains call walks the whole tree.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Privito.Common
{
	public static class ExceptionExtensions
	{
        public static bool Contains<T>(this Exception ex) where T : Exception
        {
            return ex.Contains(x => x is T);
        }

        public static bool Contains<T>(this Exception ex, Func<Exception, bool> condition) where T : Exception
        {
            // The condition receives the exception typed as Exception, not as T.
            return ex.Contains(x => (x is T t) && condition(x));
        }

        public static bool Contains(this Exception ex, Func<Exception, bool> condition)
        {
            return ex.Flatten().Any(condition);
        }

        public static IEnumerable<Exception> Flatten(this Exception exception)
        {
            if (exception == null)
                throw new ArgumentNullException(nameof(exception));

            var exceptions = new List<Exception>();
            FlattenRecursive(exception, exceptions);
            return exceptions;
        }

        private static void FlattenRecursive(Exception exception, List<Exception> exceptions)
        {
            exceptions.Add(exception);
            // An AggregateException contributes all of its InnerExceptions, and its own
            // InnerException isn't followed separately; for example Aggregate[A with inner B, C]
            // flattens to Aggregate, A, B, C.
            if (exception is AggregateException a)
            {
                foreach (var e in a.InnerExceptions)
                {
                    FlattenRecursive(e, exceptions);
                }
            }
            else if (exception.InnerException != null)
            {
                FlattenRecursive(exception.InnerException, exceptions);
            }
        }
	}
}
