/*
 * Reduces a server URI to a lowercase scheme, a lowercase host and the port, dropping any path,
 * query and user info, so two spellings of one server compare, hash and sort as equal.
 * Construction validates the string first, then rebuilds the URI through UriBuilder. ToString, the
 * implicit string conversion and ToShareUri all produce the slash-free form that ShareUri and the
 * SignalR hub URL build on.
 */
using System;

namespace Privito.Communication.Sharing
{
	public class ShareAddress : IComparable<ShareAddress>
	{
		private Uri _uri;

		public string Scheme => _uri.Scheme;

		public string Host => _uri.Host;

		public int Port => _uri.Port;

		public ShareAddress(Uri uri)
			: this(uri.ToString())
		{ }

		public ShareAddress(string uriString)
		{
			if (!IsValid(uriString))
				throw new ArgumentException($"Invalid {nameof(ShareAddress)}: {uriString}");

			var temp = new Uri(uriString);
			var uriBuilder = new UriBuilder();
			uriBuilder.Scheme = temp.Scheme.ToLower();
			uriBuilder.Host = temp.Host.ToLower();
			uriBuilder.Port = temp.Port;

			_uri = uriBuilder.Uri;
		}

		public ShareUri ToShareUri(string session)
		{
			return ToShareUri(session, port: null);
		}

		public ShareUri ToShareUri(string session, string port)
		{
			string uri = $"{this}/{session}/{port ?? string.Empty}".TrimEnd('/');
			return new ShareUri(uri);
		}

		public override string ToString()
		{
			return _uri.ToString().TrimEnd('/');
		}

		public override bool Equals(object obj)
		{
			var other = obj as ShareAddress;
			return other != null &&
					other.Scheme == Scheme &&
					other.Host == Host &&
					other.Port == Port;
		}

		public override int GetHashCode()
		{
			int hash = 17;
			hash = hash * 23 + Scheme.GetHashCode();
			hash = hash * 23 + Host.GetHashCode();
			hash = hash * 23 + Port.GetHashCode();
			return hash;
		}

		public static bool operator ==(ShareAddress left, ShareAddress right)
		{
			if (object.ReferenceEquals(left, right))
				return true;

			if (left is null || right is null)
				return false;

			return left.Equals(right);
		}

		public static bool operator !=(ShareAddress left, ShareAddress right)
		{
			return !(left == right);
		}

		public static implicit operator string(ShareAddress address)
		{
			return address.ToString();
		}

		public int CompareTo(ShareAddress other)
		{
			return string.Compare(ToString(), other?.ToString());
		}

		public static bool IsValid(string uriString)
		{
			if (!Uri.TryCreate(uriString, UriKind.Absolute, out Uri uri))
				return false;

			if (Uri.CheckHostName(uri.Host) == UriHostNameType.Unknown)
				return false;

			return true;
		}
	}
}
