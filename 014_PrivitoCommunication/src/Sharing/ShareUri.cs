/*
 * Parses and formats share URIs of the form server/session or server/session/port, where the
 * session is a 32-digit hex GUID. Parsing puts the session in uppercase and passes the server
 * through ShareAddress, so equal URIs compare, hash and print alike.
 */
using System;

namespace Privito.Communication.Sharing
{
	public class ShareUri : IComparable<ShareUri>
	{
		public ShareAddress Server { get; }

		public string SessionId { get; }

		public PortName RemotePort { get; }

		public ShareUri(string uriString)
		{
			if (!Uri.TryCreate(uriString, UriKind.Absolute, out Uri uri))
				throw new ArgumentException($"Invalid share service URI.");

			switch (uri.Segments.Length)
			{
				case 2:
				case 3:
					SessionId = Guid.ParseExact(uri.Segments[1].Replace("/", string.Empty), "N").ToString("N").ToUpper();
					RemotePort = uri.Segments.Length == 3 ? PortName.Create(uri.Segments[2].Replace("/", string.Empty)) : null;
					break;
				default:
					throw new ArgumentException($"Invalid share service URI.");
			}

			Server = new ShareAddress(uri);
		}

		public override string ToString()
		{
			return $"{Server}/{SessionId}/{RemotePort}".TrimEnd('/');
		}

		public override bool Equals(object obj)
		{
			var other = obj as ShareUri;
			return other != null &&
					other.Server == Server &&
					other.SessionId == SessionId &&
					other.RemotePort == RemotePort;
		}

		public override int GetHashCode()
		{
			int? hash = 17;
			hash = hash * 23 + Server.GetHashCode();
			hash = hash * 23 + SessionId.GetHashCode();
			hash = hash * 23 + RemotePort?.GetHashCode();
			// When RemotePort is null, the nullable sum becomes null, so every such URI hashes to
			// 0.
			return hash ?? 0;
		}

		public static bool operator ==(ShareUri left, ShareUri right)
		{
			if (object.ReferenceEquals(left, right))
				return true;

			if (left is null || right is null)
				return false;

			return left.Equals(right);
		}

		public static bool operator !=(ShareUri left, ShareUri right)
		{
			return !(left == right);
		}

		public static implicit operator string(ShareUri address)
		{
			return address.ToString();
		}

		public int CompareTo(ShareUri other)
		{
			return string.Compare(ToString(), other?.ToString());
		}

		public static bool TryCreate(string uriString, out ShareUri uri)
		{
			try
			{
				uri = new ShareUri(uriString);
				return true;
			}
			catch
			{
				uri = null;
				return false;
			}
		}
	}
}
