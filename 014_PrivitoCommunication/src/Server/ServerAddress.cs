namespace Privito.Communication.Server
{
    using System;

    public class ServerAddress : IComparable<ServerAddress>
    {
        public const string DEFAULT_ADDRESS_TCP = "tcp://127.0.0.1:11000";

        public const string DEFAULT_ADDRESS_HTTPS = "https://localhost:5001";

        public const int DEFAULT_PORT_TCP = 11000;
        
        public const int DEFAULT_PORT_HTTPS = 5001;

        public const string LOCALHOST = "localhost";

        public const string TCP = "tcp";

        public const string HTTP = "http";

        public const string HTTPS = "https";

        public static string TcpPrefix => $"{TCP.ToLower()}://";

        public string Scheme { get; }

        public string Host { get; }

        public int Port { get; }

        /// <summary>
        /// Rebuilds the text from scheme, host and port only, so any path or query in the Uri is
        /// dropped before validation.
        /// </summary>
        public ServerAddress(Uri uri)
            : this(string.Format("{0}://{1}:{2}", uri.Scheme, uri.Host, uri.Port))
        { }

        public ServerAddress(string uriString)
        {
            if (!IsValid(uriString))
            {
                // Both the ServerUri syntax rules and the bare-path rule in IsValid apply here.
                throw new ArgumentException("Invalid ServerAddress: " + uriString);
            }

            var uri = new Uri(uriString);
            this.Scheme = uri.Scheme.ToLower();
            this.Host = uri.Host.ToLower();
            this.Port = uri.Port;
        }

        private ServerAddress(ServerAddress address)
        {
            this.Scheme = address.Scheme;
            this.Host = address.Host;
            this.Port = address.Port;
        }

        public bool IsTcp
        {
            get { return Scheme == TCP; }
        }

        public bool IsLocalhost
        {
            get 
            { 
                return Host == "127.0.0.1" ||
                    Host.ToLower() == LOCALHOST.ToLower();
            }
        }

        public ServerUri ToServerUri(string remotePort)
        {
            remotePort = (remotePort ?? string.Empty).Trim().TrimStart('/');
            return new ServerUri(string.Format("{0}/{1}", this, remotePort).TrimEnd('/'));
        }

        public override string ToString()
        {
            return string.Format("{0}://{1}:{2}", this.Scheme, this.Host, this.Port);
        }

        public override bool Equals(object obj)
        {
            var other = obj as ServerAddress;
            return (other != null) &&
                other.Scheme == Scheme &&
                other.Host == Host &&
                other.Port == Port;
        }

        public override int GetHashCode()
        {
            // Combines, with 17 and 23, the same three parts that Equals compares, so equal
            // addresses hash alike.
            int hash = 17;
            hash = (hash * 23) + Scheme.GetHashCode();
            hash = (hash * 23) + Host.GetHashCode();
            hash = (hash * 23) + Port.GetHashCode();
            return hash;
        }

        public static bool operator ==(ServerAddress left, ServerAddress right)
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

        public static bool operator !=(ServerAddress left, ServerAddress right)
        {
            return !(left == right);
        }

        public static implicit operator string(ServerAddress address)
        {
            return address.ToString();
        }

        public int CompareTo(ServerAddress other)
        {
            return string.Compare(this.ToString(), other?.ToString());
        }

        public static bool IsValid(string uriString)
        {
            if (!ServerUri.IsValid(uriString))
            {
                return false;
            }
            
            Uri uri = new Uri(uriString);
            if (uri.PathAndQuery != "/")
            {
                return false;
            }

            return true;
        }
    }
}
