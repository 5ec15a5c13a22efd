using System;
using Privito.Communication.Sharing;

namespace Privito.Communication
{
    /// <summary>
    /// A port in a share session: the share service address, the 32-digit session id and the
    /// remote port, e.g. <c>https://host:5002/0123456789ABCDEF0123456789ABCDEF/COM3</c>.
    /// </summary>
    public class SharePortName : PortName
    {
        public SharePortName(string name)
            : this(new ShareUri(name))
        {
        }

        public SharePortName(ShareUri uri)
        {
            Uri = uri ?? throw new ArgumentNullException(nameof(uri));
        }

        public ShareUri Uri { get; }

        public string SessionId => Uri.SessionId;

        public PortName RemotePort => Uri.RemotePort;

        public override InterfaceType Interface => RemotePort?.Interface ?? InterfaceType.None;

        public override bool IsShare => true;

        public override string ToString() => Uri.ToString();

        internal static SharePortName Parse(string name)
        {
            // Plain names never hold a scheme; this keeps "COM3" from being tried as a URI.
            if (name == null || !name.Contains("://"))
            {
                return null;
            }

            return ShareUri.TryCreate(name, out var uri) ? new SharePortName(uri) : null;
        }
    }
}
