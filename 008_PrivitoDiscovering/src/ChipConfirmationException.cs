/*
 * Exception type that carries only a caller-supplied message and adds no state of its own.
 */
using System;

namespace Privito.Discovering {
	public class ChipConfirmationException : Exception {
		public ChipConfirmationException(string message) : base(message) { }
	}
}
