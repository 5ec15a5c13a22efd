/*
 * Delivers messages between publishers and subscribers by the message's static type. Each type
 * argument maps to one lazily created PubSubEvent held in a per-instance dictionary, and publish
 * and subscribe both reach it through GetEvent. A subscription wraps its action and filter in
 * DelegateReference objects. Publishing gathers the still-live execution strategies under a lock
 * and drops dead ones, then runs them outside it. Each strategy applies its filter before invoking
 * the action.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace Privito.Common.PubSubEvents
{
    /// <summary>
    /// Default Implementation of <see cref="IEventAggregator"/> which uses strongly typed
    /// <see cref="PubSubEvent{TPayload}"/>
    /// </summary>
    public class DefaultEventAggregator : IEventAggregator
    {
        public void Publish<TMessage>(TMessage message)
        {
            // Events are keyed by the exact type argument, so a subscriber to a base type gets
            // nothing published under a derived type argument.
            var currentEvent = GetEvent<PubSubEvent<TMessage>>();
            currentEvent.Publish(message);
        }

        public void Subscribe<TMessage>(Action<TMessage> action)
        {
            var currentEvent = GetEvent<PubSubEvent<TMessage>>();
            // Subscriptions made here keep only a weak reference to the action's target object, so
            // they live only while something else keeps that object alive.
            currentEvent.Subscribe(action);
        }

        public void Subscribe<TMessage>(Predicate<TMessage> filter, Action<TMessage> action)
        {
            var currentEvent = GetEvent<PubSubEvent<TMessage>>();
            currentEvent.Subscribe(action, false, filter);
        }

        /// <summary>
        /// Gets a object to publish and subscribe to.
        /// </summary>
        /// <typeparam name="TEvent">Type of object.</typeparam>
        /// <returns>
        /// A "singleton" instance of the event object.
        /// </returns>
        private TEvent GetEvent<TEvent>() where TEvent : EventBase, new()
        {
            // Locking the dictionary ensures that concurrent first calls for one message type
            // create and share a single event instance.
            lock (registredEvents)
            {
                if (!registredEvents.TryGetValue(typeof(TEvent), out var current))
                {
                    var eventInstance = new TEvent();
                    registredEvents[typeof(TEvent)] = eventInstance;
                    return eventInstance;
                }
                else
                {
                    return (TEvent)current;
                }
            }
        }

        /// <summary>
        /// Keyed by the closed PubSubEvent type; entries are added on first use and never removed.
        /// </summary>
        private readonly Dictionary<Type, EventBase> registredEvents = new Dictionary<Type, EventBase>();

        private abstract class EventBase
        {
            /// <summary>
            /// Touched only while holding the lock on Subscriptions, which is this same list
            /// object.
            /// </summary>
            private readonly List<IEventSubscription> _subscriptions = new List<IEventSubscription>();

            protected ICollection<IEventSubscription> Subscriptions => _subscriptions;

            protected virtual SubscriptionToken InternalSubscribe(IEventSubscription eventSubscription)
            {
                if (eventSubscription == null)
                {
                    throw new ArgumentNullException("eventSubscription");
                }

                // The token captures this event's Unsubscribe, so disposing it removes exactly
                // this subscription.
                eventSubscription.SubscriptionToken = new SubscriptionToken(Unsubscribe);

                lock (Subscriptions)
                {
                    Subscriptions.Add(eventSubscription);
                }

                return eventSubscription.SubscriptionToken;
            }

            protected virtual void InternalPublish(params object[] arguments)
            {
                // Strategies are collected under the lock and invoked after it is released, so a
                // handler can subscribe or unsubscribe without deadlocking or altering the list
                // mid-loop.
                IEnumerable<Action<object[]>> executionStrategies = PruneAndReturnStrategies();
                foreach (Action<object[]> executionStrategy in executionStrategies)
                {
                    executionStrategy(arguments);
                }
            }

            public virtual void Unsubscribe(SubscriptionToken token)
            {
                lock (Subscriptions)
                {
                    IEventSubscription subscription =
                        Subscriptions.FirstOrDefault(evt => evt.SubscriptionToken == token);
                    if (subscription != null)
                    {
                        Subscriptions.Remove(subscription);
                    }
                }
            }

            public virtual bool Contains(SubscriptionToken token)
            {
                IEventSubscription subscription;
                lock (Subscriptions)
                {
                    subscription = Subscriptions.FirstOrDefault(evt => evt.SubscriptionToken == token);
                }

                return subscription != null;
            }

            private List<Action<object[]>> PruneAndReturnStrategies()
            {
                var returnList = new List<Action<object[]>>();

                lock (Subscriptions)
                {
                    // Walking from the end keeps RemoveAt from shifting entries not yet visited.
                    // It also means later subscribers run first: with A then B subscribed, B is
                    // invoked before A.
                    for (int i = Subscriptions.Count - 1; i >= 0; --i)
                    {
                        var listItem = _subscriptions[i];
                        Action<object[]> executionStrategy = listItem.GetExecutionStrategy();

                        if (executionStrategy == null)
                        {
                            _subscriptions.RemoveAt(i);
                        }
                        else
                        {
                            returnList.Add(executionStrategy);
                        }
                    }
                }

                return returnList;
            }

            /// <summary>
            /// Performs the same dead-entry removal as publishing but builds no list of strategies.
            /// </summary>
            public void Prune()
            {
                lock (Subscriptions)
                {
                    for (int i = Subscriptions.Count - 1; i >= 0; --i)
                    {
                        var listItem = _subscriptions[i];
                        Action<object[]> executionStrategy = listItem.GetExecutionStrategy();

                        if (executionStrategy == null)
                        {
                            _subscriptions.RemoveAt(i);
                        }
                    }
                }
            }
        }


        private class PubSubEvent<TPayload> : EventBase
        {
            public SubscriptionToken Subscribe(Action<TPayload> action)
            {
                return Subscribe(action, false);
            }

            public virtual SubscriptionToken Subscribe(Action<TPayload> action, Predicate<TPayload> filter)
            {
                return Subscribe(action, false, filter);
            }

            public SubscriptionToken Subscribe(Action<TPayload> action, bool keepSubscriberReferenceAlive)
            {
                return Subscribe(action, keepSubscriberReferenceAlive, null);
            }

            public virtual SubscriptionToken Subscribe(Action<TPayload> action, bool keepSubscriberReferenceAlive,
                Predicate<TPayload> filter)
            {
                // The aggregator always passes false, so only the target and method are held, not
                // the delegate itself.
                var actionReference = new DelegateReference(action, keepSubscriberReferenceAlive);

                IDelegateReference filterReference;
                if (filter != null)
                {
                    filterReference = new DelegateReference(filter, keepSubscriberReferenceAlive);
                }
                else
                {
                    // The missing filter becomes an always-true predicate held strongly, so it is
                    // never seen as dead.
                    filterReference = new DelegateReference(new Predicate<TPayload>(delegate { return true; }), true);
                }

                var eventSubscription = new EventSubscription<TPayload>(actionReference, filterReference);

                return InternalSubscribe(eventSubscription);
            }

            public virtual void Publish(TPayload payload)
            {
                base.InternalPublish(payload);
            }

            public virtual void Unsubscribe(Action<TPayload> subscriber)
            {
                lock (Subscriptions)
                {
                    IEventSubscription subscription =
                        Subscriptions.Cast<EventSubscription<TPayload>>().FirstOrDefault(evt => evt.Action == subscriber);
                    if (subscription != null)
                    {
                        Subscriptions.Remove(subscription);
                    }
                }
            }

            public virtual bool Contains(Action<TPayload> subscriber)
            {
                EventSubscription<TPayload> subscription;
                lock (Subscriptions)
                {
                    subscription =
                        Subscriptions.Cast<EventSubscription<TPayload>>().FirstOrDefault(evt => evt.Action == subscriber);
                }

                return subscription != null;
            }
        }


        private class DelegateReference : IDelegateReference
        {
            private readonly Delegate _delegate;
            private readonly WeakReference _weakReference;
            private readonly MethodInfo _method;
            private readonly Type _delegateType;

            /// <summary>
            /// With keepReferenceAlive the delegate is held outright. Otherwise only a weak
            /// reference to its target, plus its method and delegate type, are kept so it can be
            /// rebuilt later.
            /// </summary>
            public DelegateReference(Delegate @delegate, bool keepReferenceAlive)
            {
                if (@delegate == null)
                {
                    throw new ArgumentNullException("delegate");
                }

                if (keepReferenceAlive)
                {
                    _delegate = @delegate;
                }
                else
                {
                    _weakReference = new WeakReference(@delegate.Target);
                    _method = @delegate.GetMethodInfo();
                    _delegateType = @delegate.GetType();
                }
            }

            public Delegate Target
            {
                get { return _delegate ?? TryGetDelegate(); }
            }

            /// <summary>
            /// Passing null asks whether the reference is dead: true only for an instance method
            /// whose target has been collected.
            /// </summary>
            public bool TargetEquals(Delegate @delegate)
            {
                if (_delegate != null)
                {
                    return _delegate == @delegate;
                }

                if (@delegate == null)
                {
                    return !(_method.IsStatic || _weakReference.IsAlive);
                }

                return _weakReference.Target == @delegate.Target
                       && Equals(_method, @delegate.GetMethodInfo());
            }


            /// <summary>
            /// Static methods are always rebuilt with a null target; instance methods are rebuilt
            /// only while the weak target is still alive, otherwise null is returned.
            /// </summary>
            private Delegate TryGetDelegate()
            {
                if (_method.IsStatic)
                {
                    return _method.CreateDelegate(_delegateType, null);
                }

                object target = _weakReference.Target;

                if (target != null)
                {
                    return _method.CreateDelegate(_delegateType, target);
                }

                return null;
            }
        }

        /// <summary>
        /// A token's identity is a fresh Guid, and Dispose runs the unsubscribe callback at most
        /// once because it clears the callback afterwards.
        /// </summary>
        private class SubscriptionToken : IEquatable<SubscriptionToken>, IDisposable
        {
            private readonly Guid _token;
            private Action<SubscriptionToken> _unsubscribeAction;

            public SubscriptionToken(Action<SubscriptionToken> unsubscribeAction)
            {
                this._unsubscribeAction = unsubscribeAction;
                _token = Guid.NewGuid();
            }

            public bool Equals(SubscriptionToken other)
            {
                if (other == null)
                {
                    return false;
                }

                // Boxed Guid values are compared by value, so two tokens are equal only if they
                // share the same Guid.
                return Equals(_token, other._token);
            }

            public override bool Equals(object obj)
            {
                if (ReferenceEquals(this, obj))
                {
                    return true;
                }

                return Equals(obj as SubscriptionToken);
            }

            public override int GetHashCode()
            {
                return _token.GetHashCode();
            }

            public virtual void Dispose()
            {
                if (_unsubscribeAction != null)
                {
                    _unsubscribeAction(this);
                    _unsubscribeAction = null;
                }

                GC.SuppressFinalize(this);
            }
        }


        private class EventSubscription<TPayload> : IEventSubscription
        {
            private readonly IDelegateReference _actionReference;
            private readonly IDelegateReference _filterReference;

            public EventSubscription(IDelegateReference actionReference, IDelegateReference filterReference)
            {
                if (actionReference == null)
                {
                    throw new ArgumentNullException("actionReference");
                }

                // Reading Target rebuilds a weakly held delegate, so a reference whose target is
                // already gone fails this check and throws.
                if (!(actionReference.Target is Action<TPayload>))
                {
                    throw new ArgumentException(
                        string.Format(CultureInfo.CurrentCulture, "Invalid delegate reference", typeof(Action<TPayload>).FullName),
                        "actionReference");
                }

                if (filterReference == null)
                {
                    throw new ArgumentNullException("filterReference");
                }

                if (!(filterReference.Target is Predicate<TPayload>))
                {
                    throw new ArgumentException(
                        string.Format(CultureInfo.CurrentCulture, "Invalid delegate reference", typeof(Predicate<TPayload>).FullName),
                        "filterReference");
                }

                _actionReference = actionReference;
                _filterReference = filterReference;
            }

            public Action<TPayload> Action
            {
                get { return (Action<TPayload>)_actionReference.Target; }
            }

            public Predicate<TPayload> Filter
            {
                get { return (Predicate<TPayload>)_filterReference.Target; }
            }

            public SubscriptionToken SubscriptionToken { get; set; }


            SubscriptionToken IEventSubscription.SubscriptionToken
            {
                get { return SubscriptionToken; }
                set { SubscriptionToken = value; }
            }

            /// <summary>
            /// Action and Filter are resolved once here. If either is no longer available, null is
            /// returned, which makes pruning remove this subscription. The returned closure holds
            /// both delegates strongly until it finishes.
            /// </summary>
            public virtual Action<object[]> GetExecutionStrategy()
            {
                var action = Action;
                var filter = Filter;

                if ((action != null) && (filter != null))
                {
                    return arguments =>
                    {
                        TPayload argument = default(TPayload);

                        // A missing or null argument is passed as default(TPayload), for example 0
                        // for int, so the filter and action still run.
                        if (arguments != null && arguments.Length > 0 && arguments[0] != null)
                        {
                            argument = (TPayload)arguments[0];
                        }

                        if (filter(argument))
                        {
                            InvokeAction(action, argument);
                        }
                    };
                }

                return null;
            }

            public virtual void InvokeAction(Action<TPayload> action, TPayload argument)
            {
                if (action == null)
                {
                    throw new ArgumentNullException("action");
                }

                action(argument);
            }
        }

        private interface IDelegateReference
        {
            Delegate Target { get; }
        }

        private interface IEventSubscription
        {
            SubscriptionToken SubscriptionToken { get; set; }

            Action<object[]> GetExecutionStrategy();
        }
    }
}
