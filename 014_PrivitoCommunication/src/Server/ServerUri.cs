/*
 * Identifies a port behind a server as one URI: the scheme, host and port form the ServerAddress,
 * and the optional path names the remote port. Equality and hashing use both parts, so
 * ServerClients keeps separate clients for different remote ports on one server. IsValid holds the
 * syntax rules that ServerAddress also relies on.
 */
namespace Privito.Communication.Server
{
    using System;

    public class ServerUri
    {
        public ServerUri(string uriString)
        {
            if (!IsValid(uriString))
            {
                throw new ArgumentException("Invalid ServerUri: " + uriString);
            }

            var uri = new Uri(uriString);
            Server = new ServerAddress(uri);
            var path = uri.PathAndQuery.TrimStart('/');
            if (path != string.Empty)
            {
                RemotePort = PortName.Create(path);
            }
        }

        public ServerUri(ServerUri uri)
        {
            // Round-trips the server through its text to get a new ServerAddress, while the remote
            // port object is shared with the source.
            Server = new ServerAddress((string) uri.Server);
            RemotePort = uri.RemotePort;
        }

        public ServerAddress Server { get; }

        public PortName RemotePort { get; }

        public override string ToString()
        {
            // With no remote port, this yields the address followed by a bare slash.
            return string.Format("{0}/{1}", this.Server, this.RemotePort);
        }

        public override bool Equals(object obj)
        {
            var other = obj as ServerUri;
            return (other != null) &&
                other.Server == this.Server &&
                other.RemotePort == RemotePort;
        }

        public override int GetHashCode()
        {
            int hash = 17;
            hash = (hash * 23) + Server.GetHashCode();
            // When RemotePort is null, the lifted addition is null and the hash is 0 for every
            // such URI.
            return ((hash * 23) + RemotePort?.GetHashCode()) ?? 0;
        }

        public static bool operator ==(ServerUri left, ServerUri right)
        {
            if (ReferenceEquals(left, right))
            {
                return true;
            }

            if (ReferenceEquals(left, null) ||
                ReferenceEquals(right, null))
            {
                return false;
            }

            return left.Equals(right);
        }

        public static bool operator !=(ServerUri left, ServerUri right)
        {
            return !(left == right);
        }

        public static implicit operator string(ServerUri address)
        {
            return address.ToString();
        }

        public static bool TryCreate(string uriString, out ServerUri uri)
        {
            if (IsValid(uriString))
            {
                uri = new ServerUri(uriString);
                return true;
            }

            uri = null;
            return false;
        }

        public static bool IsValid(string uriString)
        {
            Uri uri;

            // Check URI is absolute
            if (!Uri.TryCreate(uriString, UriKind.Absolute, out uri))
            {
                return false;
            }

            // Check Scheme is valid
            if (uri.Scheme != ServerAddress.TCP &&
                uri.Scheme != ServerAddress.HTTP &&
                uri.Scheme != ServerAddress.HTTPS)
            {
                return false;
            }

            // Check Host is valid
            if (Uri.CheckHostName(uri.Host) == UriHostNameType.Unknown)
            {
                return false;
            }

            // Check Port is not default
            if (uri.IsDefaultPort)
            {
                return false;
            }

            var path = uri.PathAndQuery.TrimStart('/');
            // After its leading slashes are removed, the path must be empty or parse as a
            // PortName.
            if (path != string.Empty && PortName.TryCreate(path, out var _) == false)
            {
                return false;
            }

            return true;
        }
    }
}
