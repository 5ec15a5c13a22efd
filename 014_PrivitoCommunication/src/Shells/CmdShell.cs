/*
 * Declares the local Windows shell as needing no password; setting one is not supported.
 */
using System;

namespace Privito.Communication.Shells
{
	public partial class CmdShell : IShell
	{
		public ShellPlatform Platform => ShellPlatform.Windows;

		public bool IsPasswordExpected => false;

		public void SetPassword(string password)
		{
			throw new NotSupportedException();
		}
	}
}
