// Stand-in for Prism 4: the event aggregator. GetEvent hands out one event object per event type;
// an event delivers each payload to every subscriber that is still alive (subscribers are held
// weakly unless kept alive), after the subscriber's filter, on the thread its ThreadOption names.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;

namespace Microsoft.Practices.Prism.Events
{
    public enum ThreadOption
    {
        /// <summary>On the thread that publishes.</summary>
        PublisherThread,
        /// <summary>On the synchronization context the aggregator was made on (the UI thread).</summary>
        UIThread,
        /// <summary>On a thread-pool thread.</summary>
        BackgroundThread
    }

    /// <summary>Names one subscription, for Unsubscribe.</summary>
    public sealed class SubscriptionToken
    {
    }

    public interface IEventAggregator
    {
        TEventType GetEvent<TEventType>() where TEventType : EventBase, new();
    }

    public class EventAggregator : IEventAggregator
    {
        private readonly Dictionary<Type, EventBase> events = new Dictionary<Type, EventBase>();
        private readonly SynchronizationContext uiContext = SynchronizationContext.Current;

        public TEventType GetEvent<TEventType>() where TEventType : EventBase, new()
        {
            lock (events)
            {
                EventBase existing;
                if (!events.TryGetValue(typeof(TEventType), out existing))
                {
                    existing = new TEventType { UIContext = uiContext };
                    events.Add(typeof(TEventType), existing);
                }
                return (TEventType)existing;
            }
        }
    }

    public abstract class EventBase
    {
        private readonly List<Subscription> subscriptions = new List<Subscription>();

        internal SynchronizationContext UIContext { get; set; }

        internal SubscriptionToken Add(Subscription subscription)
        {
            lock (subscriptions) subscriptions.Add(subscription);
            return subscription.Token;
        }

        /// <summary>The live subscriptions, dropping those whose subscriber was collected.</summary>
        internal List<Subscription> LiveSubscriptions()
        {
            lock (subscriptions)
            {
                subscriptions.RemoveAll(s => !s.IsAlive);
                return new List<Subscription>(subscriptions);
            }
        }

        public virtual void Unsubscribe(SubscriptionToken token)
        {
            lock (subscriptions) subscriptions.RemoveAll(s => s.Token == token);
        }

        public virtual bool Contains(SubscriptionToken token)
        {
            lock (subscriptions) return subscriptions.Exists(s => s.Token == token && s.IsAlive);
        }

        internal sealed class Subscription
        {
            public readonly SubscriptionToken Token = new SubscriptionToken();
            public DelegateReference Action;
            public DelegateReference Filter;
            public ThreadOption ThreadOption;

            public bool IsAlive => Action.Target != null && (Filter == null || Filter.Target != null);
        }
    }

    /// <summary>A delegate held strongly, or through a weak reference to its target object.</summary>
    internal sealed class DelegateReference
    {
        private readonly Delegate strong;
        private readonly WeakReference target;
        private readonly MethodInfo method;
        private readonly Type delegateType;

        public DelegateReference(Delegate @delegate, bool keepAlive)
        {
            if (keepAlive || @delegate.Target == null)
            {
                strong = @delegate;
            }
            else
            {
                target = new WeakReference(@delegate.Target);
                method = @delegate.Method;
                delegateType = @delegate.GetType();
            }
        }

        public Delegate Target
        {
            get
            {
                if (strong != null) return strong;
                var instance = target.Target;
                return instance == null ? null : Delegate.CreateDelegate(delegateType, instance, method);
            }
        }
    }
}
