/*
 * Turns console output into published events. The static constructor saves the current Console.Out
 * and creates a RedirectWriter whose OnWrite callback feeds every written text into
 * RaiseMessageEvent. Enable swaps Console.Out for that writer, and Disable puts the saved writer
 * back. Each text is published through EventAggregator as a ConsoleRedirectMessageEvent. The event
 * is tagged with the first registered assembly found on the writing thread's call stack, and it
 * also carries a copy of the text with its backspaces applied.
 */
using System;
using System.Reflection;
using System.Diagnostics;
using System.IO;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading.Tasks;
using Privito.Common.Platform;
using Privito.Common.PubSubEvents;

namespace Privito.Common
{
	public class ConsoleRedirectMessageEvent
	{
		/// <summary>
		/// Initialised when the event is constructed, which happens synchronously inside the
		/// console write, so it records the id of the task doing the writing, or null outside any
		/// task.
		/// </summary>
		public int? CurrentTaskId { get; } = Task.CurrentId;
		public Assembly TagAssembly { get; }
		public string Message { get; }
		public string MessageEffective { get; }

		public ConsoleRedirectMessageEvent(Assembly assembly, string message)
		{
			TagAssembly = assembly;
			Message = message;
			MessageEffective = GetEffectiveMessage(message);
		}

		/// <summary>
		/// Each '\b' deletes the last kept character unless nothing is kept or that character is a
		/// newline, and the '\b' itself is never kept; for example "ab\bc" becomes "ac", while
		/// "a\n\bb" becomes "a\nb".
		/// </summary>
		private static string GetEffectiveMessage(string message)
		{
			if (message == null)
				return null;
			var messageList = new List<char>(message.Length);
			foreach (var character in message)
			{
				if (character == '\b')
				{
					var lastIndex = messageList.Count - 1;
					if (messageList.Count != 0 && messageList[lastIndex] != '\n')
						messageList.RemoveAt(lastIndex);
				}
				else
				{
					messageList.Add(character);
				}
			}
			return new string(messageList.ToArray());
		}
	}

	public static class ConsoleRedirect
	{
		/// <summary>
		/// Disable restores the writer captured here, when the class is first used, not whatever
		/// Console.Out was when Enable was called.
		/// </summary>
		static ConsoleRedirect()
		{
			_assemblies = new ConcurrentDictionary<Assembly, object>();
			_prev = Console.Out;
			_writer = new RedirectWriter();
			// While enabled, written text goes only to this callback and on to event subscribers;
			// these writers pass nothing through to the earlier Console.Out.
			_writer.OnWrite += (text) => RaiseMessageEvent(text);
		}

		/// <summary>
		/// Public so callers can publish a message without going through the console; the tag is
		/// resolved from the stack of the calling thread.
		/// </summary>
		public static void RaiseMessageEvent(string message)
		{
			EventAggregator.Publish(new ConsoleRedirectMessageEvent(ResolveTagAssembly(), message));
		}

		public static void Enable()
        {
			Console.SetOut(_writer);
		}

		public static void Disable()
		{
			Console.SetOut(_prev);
		}

		public static void RegisterTagAssembly(Assembly assembly)
		{
			_assemblies.TryAdd(assembly, null);
		}

        public static void UnregisterTagAssembly(Assembly assembly)
		{
			_assemblies.TryRemove(assembly, out _);
		}

		/// <summary>
		/// Frames are checked innermost first, starting with this method's own frame, so
		/// registering the assembly that holds this class makes it match every time; otherwise the
		/// first registered assembly up the stack wins, or null if none is found.
		/// </summary>
		private static Assembly ResolveTagAssembly()
		{
            if (!PlatformInfo.IsDynamicCodeSupported)
			    return null;
		    var stackTrace = new StackTrace(); // get call stack
			var stackFrames = stackTrace.GetFrames(); // get method calls (frames)
			foreach (var stackFrame in stackFrames)
			{
				var callingType = stackFrame.GetMethod().DeclaringType; // get the Type that declared this method
				var assembly = callingType.Assembly; // get the assembly to which the type belongs
                if (_assemblies.ContainsKey(assembly))
					return assembly;
			}
			return null;
        }

		private class RedirectWriter : StringWriter
		{
			public Action<string> OnWrite;

			public override void Write(char value)
			{
				WriteGeneric(value);
			}

			public override void Write(char[] buffer)
			{
				// A null buffer becomes an empty message rather than a null one.
				WriteGeneric(string.Join("", buffer ?? new char[] { }));
			}

			public override void Write(string value)
			{
				WriteGeneric(value);
			}

			public override void Write(bool value)
			{
				WriteGeneric(value);
			}

			public override void Write(int value)
			{
				WriteGeneric(value);
			}

			public override void Write(double value)
			{
				WriteGeneric(value);
			}

			public override void Write(long value)
			{
				WriteGeneric(value);
			}

			public override void Write(char[] buffer, int index, int count)
			{
				// The base call checks index and count first and throws on a bad range, so the
				// copy loop below only runs on an in-bounds slice.
				base.Write(buffer, index, count);
				var copy = new char[count];
				for (int i = 0; i < count; i++)
				{
					copy[i] = buffer[index + i];
				}
				WriteGeneric(new string(copy));
			}

			private void WriteGeneric<T>(T value)
			{
				OnWrite?.Invoke(value?.ToString());
			}

			public override void WriteLine(char value)
			{
				WriteLineGeneric(value);
			}

			public override void WriteLine(string value)
			{
				WriteLineGeneric(value);
			}

			public override void WriteLine(bool value)
			{
				WriteLineGeneric(value);
			}

			public override void WriteLine(int value)
			{
				WriteLineGeneric(value);
			}

			public override void WriteLine(uint value)
			{
				WriteLineGeneric(value);
			}

			public override void WriteLine(double value)
			{
				WriteLineGeneric(value);
			}

			public override void WriteLine(long value)
			{
				WriteLineGeneric(value);
			}

			public override void WriteLine(ulong value)
			{
				WriteLineGeneric(value);
			}

			public override void WriteLine(char[] buffer, int index, int count)
			{
				base.Write(buffer, index, count);
				var copy = new char[count];
				for (int i = 0; i < count; i++)
				{
					copy[i] = buffer[index + i];
				}
				WriteLineGeneric(new string(copy));
			}

			private void WriteLineGeneric<T>(T value)
			{
				// A null value gives just "\n"; line ends added here are "\n", not
				// Environment.NewLine.
				OnWrite?.Invoke(value?.ToString() + "\n");
			}
		}

        private static TextWriter _prev;
        private static RedirectWriter _writer;
        /// <summary>
        /// Used as a concurrent set: only the keys matter, and every value stored is null.
        /// </summary>
        private static ConcurrentDictionary<Assembly, object> _assemblies;
    }
}
