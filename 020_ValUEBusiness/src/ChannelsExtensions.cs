using System;
using System.Linq;
using Privito.Abstractions;

namespace ValUE.Business
{
    public static class ChannelsExtensions
    {
        /// <summary>
        /// Pairs the channels of both sets: channel A with channel A, and so on.
        /// </summary>
        public static Channels<Tuple<T, U>> Combine<T, U>(this Channels<T> first, Channels<U> second)
        {
            return new Channels<Tuple<T, U>>(Enumerable.Range(0, 4).Select(i => Tuple.Create(first[i], second[i])).ToArray());
        }
    }
}
