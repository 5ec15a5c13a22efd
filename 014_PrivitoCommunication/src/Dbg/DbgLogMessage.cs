/*
 * Wraps a DBG exchange as a log entry whose text is built only when ToString runs. It reads the
 * request or response string at that moment, trims it and adds a prefix.
 */
using System;

namespace Privito.Communication.Dbg
{
    public class DbgLogMessage
    {
        protected DbgExchange Exchange { get; }

        public DbgLogMessage(DbgExchange exchange)
        {
            // A null exchange is rejected here so that both ToString overrides can dereference it.
            if (exchange == null)
            {
                throw new ArgumentNullException(nameof(exchange));
            }
            Exchange = exchange;
        }
    }

    public class DbgRequestLogMessage : DbgLogMessage
    {
        public DbgRequestLogMessage(DbgExchange exchange)
            : base(exchange)
        {
        }

        public override string ToString()
        {
            return $"DBG Request {Exchange.RequestString.Trim()}";
        }
    }

    public class DbgResponseLogMessage : DbgLogMessage
    {
        public DbgResponseLogMessage(DbgExchange exchange)
            : base(exchange)
        {
        }

        public override string ToString()
        {
            // This needs Response to be set already, which RunExchange does before it logs the
            // response.
            return $"DBG Response {Exchange.ResponseString.Trim()}";
        }
    }
}
