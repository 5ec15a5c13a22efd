/*
 * Renders exceptions as text in two ways. FormatFull draws the whole tree with indentation, and
 * each node shows its type, message and reversed stack trace. FormatShort follows only the
 * InnerException chain on one line, except that a RetryException also lists each of its attempts.
 * FormatShort needs a RetryException's inner exceptions to be the individual attempts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Privito.Common
{
	public static class ExceptionFormatter
	{
		public static string FormatFull(Exception exception)
		{
			var sb = new StringBuilder();

			FormatFullRecursive(exception, sb, 0);

			return sb.ToString();
		}

		private static void FormatFullRecursive(Exception exception, StringBuilder sb, int level)
		{
			// Five spaces per depth, so level 2 indents by ten.
			var margin = new string(Enumerable.Range(0, level * 5).Select(x => ' ').ToArray());
			sb.AppendFormat("{0}{1}---> | {2}: {3}", Environment.NewLine, margin, exception.GetType(), exception.Message);
			if (exception.StackTrace != null)
			{
				// Split treats '\r' and '\n' separately and drops the empty pieces; Reverse puts
				// the outermost caller first.
				foreach (var line in exception.StackTrace.ToString().Split(Environment.NewLine.ToCharArray(), StringSplitOptions.RemoveEmptyEntries).Reverse())
				{
					sb.AppendFormat("{0}{1}     |   {2}", Environment.NewLine, margin, line.Trim());
				}
			}
			// An aggregate recurses into every inner exception, and any other exception recurses
			// into its single InnerException, with nulls filtered out.
			foreach (var chex in (exception is AggregateException ae ? ae.InnerExceptions.ToArray() : new[] { exception.InnerException }).Where(x => x != null))
			{
				FormatFullRecursive(chex, sb, level + 1);
			}
		}

		public static string FormatShort(Exception ex, bool showType = false)
		{
			var allFlatList = GetFlatExceptionsList(ex);
			return string.Join(" ---> ", allFlatList.Select(x => FormatShortSingle(x, showType)));
		}

		private static string FormatShortSingle(Exception ex, bool showType)
		{
			if (ex is RetryException re)
            {
				// Attempts are numbered from 1, and each attempt's own InnerException chain is
				// joined with " --> ".
				var attempts = re.InnerExceptions.Select((attempt, index) => new
				{
					Number = index + 1,
					Message = string.Join(" --> ", GetFlatExceptionsList(attempt).Select(x => FormatShortMessage(x, showType))),
				}).Select(x => $"Attempt #{x.Number} failed with {x.Message}").ToArray();
				return $"{FormatShortMessage(ex, showType)} {string.Join(" ", attempts)}";
			}
			return FormatShortMessage(ex, showType);
		}

		private static string FormatShortMessage(Exception ex, bool showType)
		{
			var sb = new StringBuilder();
			if (showType)
				sb.AppendFormat("{0}: ", ex.GetType());
			sb.Append(ex.Message);
			return sb.ToString();
		}

		static private IEnumerable<Exception> GetFlatExceptionsList(Exception ex)
		{
			// Follows only InnerException, so an AggregateException's other inner exceptions are
			// skipped; a null input yields nothing, and FormatShort then returns an empty string.
			while (ex != null)
			{
				yield return ex;
				ex = ex.InnerException;
			}
		}
	}
}
