/*
 * Gives the program a static entry point that forwards every publish and subscribe to whichever
 * IEventAggregator was last passed to Configure.
 */
using System;

namespace Privito.Common.PubSubEvents
{
    public static class EventAggregator
    {
        /// <summary>
        /// Ignores every call, so messages published and subscriptions made before Configure are
        /// simply lost.
        /// </summary>
        private class EmptyEventAggregator : IEventAggregator
        {
            public void Publish<TMessage>(TMessage message)
            {
            }

            public void Subscribe<TMessage>(Action<TMessage> action)
            {
            }

            public void Subscribe<TMessage>(Predicate<TMessage> filter, Action<TMessage> action)
            {
            }
        }

        /// <summary>
        /// Starts as the no-op instance so calls before Configure do nothing instead of failing;
        /// Configure(null) would make later calls throw NullReferenceException.
        /// </summary>
        private static IEventAggregator _aggregator = new EmptyEventAggregator();

        public static void Publish<TMessage>(TMessage message)
        {
            _aggregator.Publish(message);
        }

        public static void Subscribe<TMessage>(Action<TMessage> action)
        {
            _aggregator.Subscribe(action);
        }

        public static void Subscribe<TMessage>(Predicate<TMessage> filter, Action<TMessage> action)
        {
            _aggregator.Subscribe(filter, action);
        }

        public static void Configure(IEventAggregator aggregator)
        {
            _aggregator = aggregator;
        }
    }
}
