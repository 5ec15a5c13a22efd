/*
 * Publish/subscribe contract with generic message types; one Subscribe overload also takes a
 * predicate to filter messages.
 */
using System;

namespace Privito.Common.PubSubEvents
{
    public interface IEventAggregator
    {
        void Publish<TMessage>(TMessage message);
        void Subscribe<TMessage>(Action<TMessage> action);
        void Subscribe<TMessage>(Predicate<TMessage> filter, Action<TMessage> action);
    }
}
