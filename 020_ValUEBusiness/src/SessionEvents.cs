/*
 * Event payloads for servers, shared sessions and share followers. Server events derive from
 * ServerEvent and carry the server concerned, while the share session and follower events are
 * standalone classes holding a ShareSession or a Port.
 */
namespace ValUE.Business
{
    public abstract class ServerEvent
    {
        public Server Server { get; }

        public ServerEvent(Server server)
        {
            Server = server;
        }
    }

    public class ServerAddedEvent : ServerEvent
    {
        public ServerAddedEvent(Server server)
            : base(server)
        {
        }
    }

    public class ServerRemovedEvent : ServerEvent
    {
        public ServerRemovedEvent(Server server)
            : base(server)
        {
        }
    }

    /// <summary>
    /// Enabled and disabled events carry only the server, so handlers read its current state from
    /// Server.
    /// </summary>
    public class ServerEnabledEvent : ServerEvent
    {
        public ServerEnabledEvent(Server server)
            : base(server)
        {
        }
    }

    public class ServerDisabledEvent : ServerEvent
    {
        public ServerDisabledEvent(Server server)
            : base(server)
        {
        }
    }

    public class ShareSessionAddedEvent
    {
        public ShareSession Session { get; }

        public ShareSessionAddedEvent(ShareSession session)
        {
            Session = session;
        }
    }

    public class ShareSessionRemovedEvent
    {
        public ShareSession Session { get; }

        public ShareSessionRemovedEvent(ShareSession session)
        {
            Session = session;
        }
    }

    /// <summary>
    /// Follower start and stop events are keyed by Port rather than ShareSession and share no base
    /// class with PortEvent, so handlers of port events do not receive them.
    /// </summary>
    public class ShareFollowerStartedEvent
    {
        public Port Port { get; }

        public ShareFollowerStartedEvent(Port port)
        {
            Port = port;
        }
    }

    public class ShareFollowerStoppedEvent
    {
        public Port Port { get; }

        public ShareFollowerStoppedEvent(Port port)
        {
            Port = port;
        }
    }
}
