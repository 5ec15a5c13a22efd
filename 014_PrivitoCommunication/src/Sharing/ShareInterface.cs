/*
 * Presents a share port name as an interface whose type is that of the remote port; closing it
 * does nothing.
 */
using System;

namespace Privito.Communication.Sharing
{
	public partial class ShareInterface : IInterface
	{
		public SharePortName ShareDefinition { get; }

		public ShareInterface(SharePortName name)
		{
			ShareDefinition = name;
		}

		public PortName Definition => ShareDefinition;

		public InterfaceType Type => ShareDefinition.RemotePort.Interface;

		public string Name => ShareDefinition;

		public string Alias => ShareDefinition;

		public void Close()
		{ }
	}
}
