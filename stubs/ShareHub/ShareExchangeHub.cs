// Stands in for the hub of the remote share service: keeps sessions and relays each exchange from
// the leader (ShareSignalRClient.Exchange) to the followers of its session (PopExchangeNotification)
// and the follower's answer (FinishExchange) back to that leader (FinishedExchangeNotification).
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.SignalR;
using Privito.Communication.Sharing;

namespace ShareHub
{
    /// <summary>
    /// Followers' connections per session, and the leader's connection per open exchange.
    /// </summary>
    public class ShareSessions
    {
        public ConcurrentDictionary<string, ConcurrentDictionary<string, bool>> Followers { get; } = new ConcurrentDictionary<string, ConcurrentDictionary<string, bool>>();

        public ConcurrentDictionary<string, string> Leaders { get; } = new ConcurrentDictionary<string, string>();
    }

    public class ShareExchangeHub : Hub
    {
        private readonly ShareSessions _sessions;

        public ShareExchangeHub(ShareSessions sessions)
        {
            _sessions = sessions;
        }

        /// <summary>
        /// Null opens a new session (32 upper-case hex digits, as ShareUri keeps them); a given id
        /// is joined again, e.g. by a follower after a reconnect.
        /// </summary>
        public async Task<string> JoinSession(string optionalSessionId)
        {
            var session = optionalSessionId ?? Guid.NewGuid().ToString("N").ToUpper();
            _sessions.Followers.GetOrAdd(session, _ => new ConcurrentDictionary<string, bool>())[Context.ConnectionId] = true;
            await Groups.AddToGroupAsync(Context.ConnectionId, session);
            return session;
        }

        public async Task<string> StartExchange(string session, ExchangeRequestInfo request)
        {
            if (!_sessions.Followers.TryGetValue(session, out var followers) || followers.IsEmpty)
            {
                throw new HubException($"Share session {session} has no follower.");
            }

            request.Id = Guid.NewGuid().ToString("N");
            _sessions.Leaders[request.Id] = Context.ConnectionId;
            await Clients.Group(session).SendAsync("PopExchangeNotification", session, request);
            return request.Id;
        }

        public Task FinishExchange(string id, ExchangeResponseInfo response)
        {
            if (!_sessions.Leaders.TryRemove(id, out var leader))
            {
                throw new HubException($"Share exchange {id} is not open.");
            }

            return Clients.Client(leader).SendAsync("FinishedExchangeNotification", id, response);
        }

        /// <summary>
        /// A session ends when its last follower is gone.
        /// </summary>
        public override Task OnDisconnectedAsync(Exception exception)
        {
            foreach (var session in _sessions.Followers.Where(x => x.Value.TryRemove(Context.ConnectionId, out _) && x.Value.IsEmpty).ToList())
            {
                _sessions.Followers.TryRemove(session);
            }

            return base.OnDisconnectedAsync(exception);
        }
    }
}
