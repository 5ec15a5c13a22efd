/*
 * Synchronous HTTP helpers that block on .Result and create a new HttpClient per call. Non-success
 * statuses throw through EnsureSuccessStatusCode.
 */
using System;
using System.Net.Http;
using System.Text;

namespace Privito.Helpers {
  public static class Http {
    public static string Get(string url) {
      var client = new HttpClient();
      // Blocking on .Result wraps failures in AggregateException.
      HttpResponseMessage response = client.GetAsync(url).Result;
      response.EnsureSuccessStatusCode();
      string result = response.Content.ReadAsStringAsync().Result;
      return result;
    }

    public static TResult Post<TResult>(string url, string content, string mediaType) {
      // UTF-8 is the default encoding.
      return Post<TResult>(url, content, Encoding.UTF8, mediaType);
    }
    public static TResult Post<TResult>(string url, string content, Encoding encoding, string mediaType) {
      var client = new HttpClient();
      HttpResponseMessage response = client.PostAsync(url, new StringContent(content, encoding, mediaType)).Result;
      response.EnsureSuccessStatusCode();

      // Only string and byte[] are supported; any other type throws after the request has already
      // been sent.
      if(typeof(TResult) == typeof(string)) {
        return (TResult)(object)response.Content.ReadAsStringAsync().Result;
      } else if(typeof(TResult) == typeof(byte[])) {
        return (TResult)(object)response.Content.ReadAsByteArrayAsync().Result;
      } else {
        throw new InvalidOperationException($"Unsupported result type: {typeof(TResult)}.");
      }
    }
  }
}
