using System;
using System.IO;
using System.Net;
using System.Net.Http;

namespace Tools.Helpers
{
    /// <summary>
    /// Reads a text file from a local or network path, or from an http(s) address with the given
    /// credentials.
    /// </summary>
    public static class FileProvider
    {
        public static string Read(string path, string user, string password)
        {
            return Read(path, string.IsNullOrEmpty(user) ? null : new NetworkCredential(user, password));
        }

        public static string Read(string path, NetworkCredential credential)
        {
            if (Uri.TryCreate(path, UriKind.Absolute, out var uri) && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps))
            {
                using (var handler = new HttpClientHandler { Credentials = credential })
                using (var client = new HttpClient(handler))
                {
                    return client.GetStringAsync(uri).GetAwaiter().GetResult();
                }
            }

            return File.ReadAllText(path);
        }
    }
}
