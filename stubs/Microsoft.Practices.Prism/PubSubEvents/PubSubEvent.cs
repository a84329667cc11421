// Stand-in for Prism 4/5: PubSubEvent<TPayload>, the event with a payload that
// CompositePresentationEvent<TPayload> (Microsoft.Practices.Prism.Events) is.
using System;
using System.Threading;
using Microsoft.Practices.Prism.Events;

namespace Microsoft.Practices.Prism.PubSubEvents
{
    public class PubSubEvent<TPayload> : EventBase
    {
        /// <summary>
        /// Subscribes <paramref name="action"/>. Unless <paramref name="keepSubscriberReferenceAlive"/>,
        /// the subscription lasts only while the action's target object is alive.
        /// </summary>
        public virtual SubscriptionToken Subscribe(Action<TPayload> action, ThreadOption threadOption = ThreadOption.PublisherThread,
            bool keepSubscriberReferenceAlive = false, Predicate<TPayload> filter = null)
        {
            if (action == null) throw new ArgumentNullException(nameof(action));
            return Add(new Subscription
            {
                Action = new DelegateReference(action, keepSubscriberReferenceAlive),
                Filter = filter == null ? null : new DelegateReference(filter, keepSubscriberReferenceAlive),
                ThreadOption = threadOption
            });
        }

        public virtual void Publish(TPayload payload)
        {
            foreach (var subscription in LiveSubscriptions())
            {
                var action = (Action<TPayload>)subscription.Action.Target;
                var filter = (Predicate<TPayload>)subscription.Filter?.Target;
                if (action == null || (subscription.Filter != null && (filter == null || !filter(payload)))) continue;

                switch (subscription.ThreadOption)
                {
                    // When the publisher is already on the UI context, the action runs at once
                    // here, before Publish returns; Prism always posts it.
                    case ThreadOption.UIThread when UIContext != null && UIContext != SynchronizationContext.Current:
                        UIContext.Post(_ => action(payload), null);
                        break;
                    case ThreadOption.BackgroundThread:
                        ThreadPool.QueueUserWorkItem(_ => action(payload));
                        break;
                    default:
                        action(payload);
                        break;
                }
            }
        }
    }
}

namespace Microsoft.Practices.Prism.Events
{
    public class CompositePresentationEvent<TPayload> : PubSubEvents.PubSubEvent<TPayload>
    {
    }
}
