using System.Collections.Generic;
using System.Linq;

namespace Privito.Communication.Hif
{
    /// <summary>
    /// HIF requests that go to one chip together, in one VCP frame; HifApi.RunTransaction fills
    /// each exchange's Response in order.
    /// </summary>
    public class HifTransaction
    {
        private readonly List<HifExchange> _exchanges;

        public HifTransaction(HifPacket[] requests)
        {
            _exchanges = requests.Select(x => new HifExchange(x)).ToList();
        }

        public IReadOnlyList<HifExchange> Exchanges => _exchanges;

        public void AddExchange(HifPacket request)
        {
            _exchanges.Add(new HifExchange(request));
        }
    }

    public class HifExchange
    {
        public HifExchange(HifPacket request)
        {
            Request = request;
        }

        public HifPacket Request { get; }

        public HifPacket Response { get; set; }
    }
}
