/*
 * Keeps the one application-wide registry of share sessions keyed by URI. Adding creates and
 * registers a session, publishes an added event and can start discovery on it; removing asks the
 * user when needed, unregisters it, publishes a removed event and stops its tasks. Refresh only
 * starts an asynchronous discovery cycle on a session.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Privito.Common;
using Privito.Common.Notifying;
using Privito.Discovering;
using Privito.Communication.Sharing;

using ValUE.Common.Logging;

namespace ValUE.Business
{
    public class ShareManager
    {
        private static readonly ShareManager _instance = new ShareManager();
        public static ShareManager Instance => _instance;

        private Dictionary<ShareUri, ShareSession> _sessions = new Dictionary<ShareUri, ShareSession>();

        private ShareManager()
        {

        }

        /// <summary>
        /// Returns a copy, so callers can keep iterating while sessions are added or removed.
        /// </summary>
        public IEnumerable<ShareSession> Sessions => _sessions.Values.ToArray();

        public void RefreshAll()
        {
            // Iterates the live dictionary, so Add or Remove must not run inside this loop.
            foreach (var session in _sessions.Values)
            {
                Refresh(session);
            }
        }

        public void Refresh(ShareSession session)
        {
            Discovery.StartCycleAsync(session);
        }

        public bool Contains(ShareUri uri) => _sessions.ContainsKey(uri);

        public ShareSession Add(ShareUri uri, bool refresh = false)
        {
            var session = new ShareSession((string)uri);
            // Keyed by the URI parsed again from the string form; Dictionary.Add throws on a
            // duplicate key, so callers can test Contains first.
            _sessions.Add(session.Uri, session);

            Privito.Common.PubSubEvents.EventAggregator.Publish(new ShareSessionAddedEvent(session));

            Logs.Default.Info($"Share session {session.Uri} has been added.");

            if (refresh) Refresh(session);

            return session;
        }

        public void RemoveAll()
        {
            if (DialogBox.Confirm("Are you sure you want to remove all share sessions?") == DialogResult.Yes)
            {
                // Copied to an array because Remove changes the dictionary; a session with running
                // tasks can still ask again, and cancelling that prompt keeps only that session.
                foreach (var session in _sessions.Values.ToArray())
                {
                    Remove(session);
                }
            }
        }

        public void Remove(ShareSession session)
        {
            // The prompt appears only when tasks are running; Cancel leaves the session registered
            // and untouched.
            if (session.HasRunningTasks(true))
            {
                if (DialogBox.Confirm("Share session has running tasks (see Task Manager for details). Do you want to Remove share session anyway?", DialogButtons.OKCancel) != DialogResult.OK)
                {
                    return;
                }
            }

            _sessions.Remove(session.Uri);

            Privito.Common.PubSubEvents.EventAggregator.Publish(new ShareSessionRemovedEvent(session));

            Logs.Default.Info($"Share session {session.Uri} has been deleted.");

            session.Free();
        }
    }
}
