/*
 * Connects to a share hub over SignalR and builds on it a client that serves both sides of a
 * shared exchange. The initiator calls StartExchange and waits for a finished notification keyed
 * by the returned id. The follower joins a session, receives requests into per-session queues and
 * answers with FinishExchange. Hub calls block until the server answers, and incoming
 * notifications are buffered and announced through auto-reset events.
 */
using Microsoft.AspNetCore.SignalR.Client;
using Microsoft.Extensions.DependencyInjection;
using System;
using System.Text.Json.Serialization.Metadata;
using System.Threading;
using System.Threading.Tasks;

namespace Privito.Communication.Sharing
{
	class RetryInfinite : IRetryPolicy
	{
		TimeSpan? IRetryPolicy.NextRetryDelay(RetryContext retryContext)
		{
			// Retries 0 to 2 wait one second and every later retry waits ten seconds; a null delay
			// would stop reconnecting, and this policy never returns one.
			return TimeSpan.FromSeconds(retryContext.PreviousRetryCount < 3 ? 1 : 10);
		}
	}

	public class ShareSignalRApi
	{
		/// <summary>
		/// Read while the connection's JSON options are configured, so set it before constructing
		/// an api; null keeps the default resolver.
		/// </summary>
		public static IJsonTypeInfoResolver CustomTypeInfoResolver { get; set; } = null;

		public int ApiVersion { get; } = 1;

		private HubConnection _connection;

		/// <summary>
		/// When this is true, the blocking calls below move the hub call to the thread pool first,
		/// so its continuations do not need the UI thread that is blocked waiting.
		/// </summary>
		private bool IsUIThread => Thread.CurrentThread.ManagedThreadId == CommunicationOptions.UIThreadId;

		public ShareSignalRApi(string url,
			Action<string, ExchangeRequestInfo> onPopNotification,
			Action<string, ExchangeResponseInfo> onFinishedNotification,
			Action onReconnected)
		{
			_connection = new HubConnectionBuilder()
				.WithUrl($"{url}/signalr/v{ApiVersion}")
				.AddJsonProtocol(options =>
				{
					if (CustomTypeInfoResolver != null)
					{
						options.PayloadSerializerOptions.TypeInfoResolver = CustomTypeInfoResolver;
					}
				})
				.WithAutomaticReconnect(new RetryInfinite())
				.Build();

			_connection.On<string, ExchangeRequestInfo>("PopExchangeNotification", (sessionId, req) =>
			{
				onPopNotification.Invoke(sessionId, req);
			});

			_connection.On<string, ExchangeResponseInfo>("FinishedExchangeNotification", (responseId, resp) =>
			{
				onFinishedNotification.Invoke(responseId, resp);
			});

			_connection.Reconnecting += error =>
			{
				Logs.Default.Warn($"Reconnecting to {url}. Reason: {error}");
				return Task.CompletedTask;
			};

			_connection.Reconnected += connectionId =>
			{
				Logs.Default.Info($"Reconnected to {url} as connection {connectionId}");
				onReconnected.Invoke();
				return Task.CompletedTask;
			};

			if (IsUIThread)
				Task.Run(async () => await _connection.StartAsync()).Wait();
			else
				_connection.StartAsync().Wait();
		}

		/// <summary>
		/// StartSession passes null and keeps the id the hub returns; OnReconnected passes that id
		/// back to rejoin.
		/// </summary>
		public string JoinSession(string optionalSessionId)
		{
			if (IsUIThread)
				return Task.Run(async () => await _connection.InvokeAsync<string>("JoinSession", optionalSessionId)).Result;
			else
				return _connection.InvokeAsync<string>("JoinSession", optionalSessionId).Result;
		}

		public void FinishExchange(string id, byte[] response, Exception error)
		{
			// The exception travels as its ToString text, so the initiator sees its type, message
			// and stack trace inside its TransportFailedException.
			var info = new ExchangeResponseInfo { Response = response, Error = error?.ToString() };

			if (IsUIThread)
				Task.Run(async () => await _connection.InvokeAsync("FinishExchange", id, info)).Wait();
			else
				_connection.InvokeAsync("FinishExchange", id, info).Wait();
		}

		public string StartExchange(string session, string port, string protocol, byte[] request, int? expectedResponseLength)
		{
			var info = new ExchangeRequestInfo { Port = port, Protocol = protocol, Request = request, ExpectedResponseLength = expectedResponseLength };

			if (IsUIThread)
				return Task.Run(async () => await _connection.InvokeAsync<string>("StartExchange", session, info)).Result;
			else
				return _connection.InvokeAsync<string>("StartExchange", session, info).Result;
		}
	}

	public class ExchangeRequestInfo
	{
		public string Id { get; set; }

		public string Port { get; set; }

		public string Protocol { get; set; }

		public byte[] Request { get; set; }

		public int? ExpectedResponseLength { get; set; }
	}

	public class ExchangeResponseInfo
	{
		public byte[] Response { get; set; }

		public string Error { get; set; }
	}

	public class ShareSignalRClient : IShareClient
	{
		private readonly ShareSignalRApi _api;

		private readonly System.Collections.Concurrent.ConcurrentDictionary<string, System.Collections.Concurrent.ConcurrentQueue<ExchangeRequestInfo>> _requests = new System.Collections.Concurrent.ConcurrentDictionary<string, System.Collections.Concurrent.ConcurrentQueue<ExchangeRequestInfo>>();

		/// <summary>
		/// Finished responses keyed by exchange id, held until the initiator waiting on that id
		/// removes them.
		/// </summary>
		private readonly System.Collections.Concurrent.ConcurrentDictionary<string, ExchangeResponseInfo> _responses = new System.Collections.Concurrent.ConcurrentDictionary<string, ExchangeResponseInfo>();

		private readonly System.Collections.Concurrent.ConcurrentBag<string> _followerSessions = new System.Collections.Concurrent.ConcurrentBag<string>();

		/// <summary>
		/// Each Set releases at most one waiter and stays set until one comes, so a notification
		/// that lands before anyone waits is not missed.
		/// </summary>
		private System.Threading.AutoResetEvent _finished = new System.Threading.AutoResetEvent(false);
		private System.Threading.AutoResetEvent _arrived = new System.Threading.AutoResetEvent(false);

		public ShareSignalRClient(ShareAddress uri)
		{
			_api = new ShareSignalRApi(uri, OnPopExchangeNotification, OnFinishedExchangeNotification, OnReconnected);
		}

		private void OnPopExchangeNotification(string sessionId, ExchangeRequestInfo request)
		{
			_requests.GetOrAdd(sessionId, s => new System.Collections.Concurrent.ConcurrentQueue<ExchangeRequestInfo>()).Enqueue(request);
			Logs.Default.Debug($"Request {request.Id} arrived in session {sessionId}");

			_arrived.Set();
		}

		private void OnFinishedExchangeNotification(string responseId, ExchangeResponseInfo response)
		{
			// The response is stored before Set so a waiter woken by the signal can find it.
			_responses[responseId] = response;
			Logs.Default.Debug($"Response {responseId} arrived");

			_finished.Set();
		}

		private void OnReconnected()
		{
			foreach (var session in _followerSessions)
			{
				Logs.Default.Debug($"#0 Rejoined to session {session} as follower.");
				_api.JoinSession(session);
			}
		}

		public byte[] Exchange(string session, PortName port, ShareProtocolType protocol, byte[] request, int? expectedResponseLength)
		{
			// A response that arrives before the wait loop starts is held in _responses, so it is
			// not lost.
			var id = _api.StartExchange(session, port, protocol.ToString(), request, expectedResponseLength);
			Logs.Default.Debug($"#1 Initiator sent a request {id} in session {session}");

			int timeout = CommunicationOptions.ShareResponseTimeout;

			// The timeout is reduced by the measured time of each slice; with 1000 ms and no
			// response, about ten 100 ms waits run before TransportTimeoutException.
			while (timeout > 0)
			{
				var sw = System.Diagnostics.Stopwatch.StartNew();

				// Short waits let a waiter whose signal another waiter took find its response soon.
				_finished.WaitOne(Math.Min(timeout, 100));

				if (_responses.TryRemove(id, out var response))
				{
					Logs.Default.Debug($"#4 Initiator got response {id} in session {session}");

					// If both Response and Error are null, the entry has already been removed, so
					// the loop runs on until the timeout.
					if (response.Response != null)
					{
						return response.Response;
					}
					else if (response.Error != null)
					{
						throw new TransportFailedException("Share service exchange failed.", new Exception(response.Error));
					}
				}

				timeout -= (int)sw.ElapsedMilliseconds;
			}

			throw new TransportTimeoutException($"Share service exchange {id} timeout", CommunicationOptions.ShareResponseTimeout);
		}

		public string StartSession()
		{
			var session = _api.JoinSession(optionalSessionId: null);
			_followerSessions.Add(session);
			return session;
		}

		public void UpdateExchange(string id, byte[] response, Exception error)
		{
			Logs.Default.Debug($"#3 Follower sent response {id}");
			_api.FinishExchange(id, response, error);
		}

		public ShareExchangeInfo PopExchange(string session, int timeout)
		{
			ExchangeRequestInfo request = null;

			bool gotSomething = _requests.TryGetValue(session, out var queue) && queue.TryDequeue(out request);

			while (!gotSomething && timeout > 0)
			{
				var sw = System.Diagnostics.Stopwatch.StartNew();

				// A signal for another session wakes this waiter with nothing to dequeue, and the
				// loop waits again for the remaining time; a timed-out wait skips the dequeue.
				gotSomething = _arrived.WaitOne(timeout)
								&& _requests.TryGetValue(session, out var arrivedQueue)
									&& arrivedQueue.TryDequeue(out request);

				timeout -= (int)sw.ElapsedMilliseconds;
			}

			// TryDequeue leaves request null when it fails, so null here means the time ran out
			// and the caller polls again.
			if (request != null)
			{
				Logs.Default.Debug($"#2 Follower got request {request.Id} in session {session}");
				return new ShareExchangeInfo { Id = request.Id, Port = request.Port, ExpectedResponseLength = request.ExpectedResponseLength, Request = request.Request, Protocol = request.Protocol };
			}

			return null;
		}
	}
}
