/*
 * Thread-safe FIFO queue of strings, shared through Instance.
 */
using System.Collections.Concurrent;

namespace Privito.Common
{
  public class UserLogQueue : ConcurrentQueue<string>
	{
		public static readonly UserLogQueue Instance = new UserLogQueue();
		public UserLogQueue()
		{
		}
	}
}
