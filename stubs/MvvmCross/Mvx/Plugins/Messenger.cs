// Stand-in for MvvmCross's messenger plugin: each published message goes to the live subscribers
// of its type until they unsubscribe. A weak subscription lives as long as its token does.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MvvmCross.Platform.Core;

namespace MvvmCross.Plugins.Messenger
{
    public abstract class MvxMessage
    {
        protected MvxMessage(object sender)
        {
            Sender = sender ?? throw new ArgumentNullException(nameof(sender));
        }

        public object Sender { get; }
    }

    public enum MvxReference
    {
        Weak,
        Strong
    }

    public sealed class MvxSubscriptionToken : IDisposable
    {
        private readonly Action _disposeMe;
        // Holds the delivery action, so a weak subscription stays alive as long as its token.
        private readonly object _dependentObject;

        public MvxSubscriptionToken(Guid id, Action disposeMe, object dependentObject)
        {
            Id = id;
            _disposeMe = disposeMe;
            _dependentObject = dependentObject;
        }

        public Guid Id { get; }

        public void Dispose() => _disposeMe();
    }

    public interface IMvxMessenger
    {
        MvxSubscriptionToken Subscribe<TMessage>(Action<TMessage> deliveryAction, MvxReference reference = MvxReference.Weak,
            string tag = null) where TMessage : MvxMessage;

        MvxSubscriptionToken SubscribeOnMainThread<TMessage>(Action<TMessage> deliveryAction,
            MvxReference reference = MvxReference.Weak, string tag = null) where TMessage : MvxMessage;

        MvxSubscriptionToken SubscribeOnThreadPoolThread<TMessage>(Action<TMessage> deliveryAction,
            MvxReference reference = MvxReference.Weak, string tag = null) where TMessage : MvxMessage;

        void Unsubscribe<TMessage>(MvxSubscriptionToken mvxSubscriptionId) where TMessage : MvxMessage;

        bool HasSubscriptionsFor<TMessage>() where TMessage : MvxMessage;

        void Publish<TMessage>(TMessage message) where TMessage : MvxMessage;
    }

    public class MvxMessengerHub : IMvxMessenger
    {
        private sealed class Subscription
        {
            public Guid Id;
            public object StrongAction;
            public WeakReference WeakAction;
            public Action<Action> Deliver;

            public Delegate Action => (Delegate)(StrongAction ?? WeakAction.Target);
        }

        private readonly Dictionary<Type, List<Subscription>> _subscriptions = new Dictionary<Type, List<Subscription>>();

        /// <summary>
        /// The tag is dropped here, while the MvvmCross hub stores it for its tag queries, which
        /// this stub lacks.
        /// </summary>
        public MvxSubscriptionToken Subscribe<TMessage>(Action<TMessage> deliveryAction, MvxReference reference = MvxReference.Weak,
            string tag = null) where TMessage : MvxMessage
            => SubscribeInternal(deliveryAction, reference, a => a());

        public MvxSubscriptionToken SubscribeOnMainThread<TMessage>(Action<TMessage> deliveryAction,
            MvxReference reference = MvxReference.Weak, string tag = null) where TMessage : MvxMessage
            => SubscribeInternal(deliveryAction, reference, MvxMainThreadDispatch.Run);

        public MvxSubscriptionToken SubscribeOnThreadPoolThread<TMessage>(Action<TMessage> deliveryAction,
            MvxReference reference = MvxReference.Weak, string tag = null) where TMessage : MvxMessage
            => SubscribeInternal(deliveryAction, reference, a => Task.Run(a));

        private MvxSubscriptionToken SubscribeInternal<TMessage>(Action<TMessage> deliveryAction, MvxReference reference,
            Action<Action> deliver)
        {
            if (deliveryAction == null)
                throw new ArgumentNullException(nameof(deliveryAction));
            var subscription = new Subscription
            {
                Id = Guid.NewGuid(),
                StrongAction = reference == MvxReference.Strong ? deliveryAction : null,
                WeakAction = reference == MvxReference.Weak ? new WeakReference(deliveryAction) : null,
                Deliver = deliver
            };
            lock (_subscriptions)
            {
                List<Subscription> list;
                if (!_subscriptions.TryGetValue(typeof(TMessage), out list))
                    _subscriptions[typeof(TMessage)] = list = new List<Subscription>();
                // No MvxSubscriberChangeMessage is published when the subscriptions of a message
                // type are added or removed here, unlike the MvvmCross hub.
                list.Add(subscription);
            }
            return new MvxSubscriptionToken(subscription.Id, () => Unsubscribe(typeof(TMessage), subscription.Id), deliveryAction);
        }

        public void Unsubscribe<TMessage>(MvxSubscriptionToken mvxSubscriptionId) where TMessage : MvxMessage
        {
            if (mvxSubscriptionId != null)
                Unsubscribe(typeof(TMessage), mvxSubscriptionId.Id);
        }

        private void Unsubscribe(Type messageType, Guid id)
        {
            lock (_subscriptions)
            {
                List<Subscription> list;
                if (_subscriptions.TryGetValue(messageType, out list))
                    list.RemoveAll(s => s.Id == id);
            }
        }

        public bool HasSubscriptionsFor<TMessage>() where TMessage : MvxMessage => LiveSubscriptions(typeof(TMessage)).Any();

        public void Publish<TMessage>(TMessage message) where TMessage : MvxMessage
        {
            if (message == null)
                throw new ArgumentNullException(nameof(message));
            foreach (var subscription in LiveSubscriptions(typeof(TMessage)))
            {
                var action = (Action<TMessage>)subscription.Action;
                if (action != null)
                    subscription.Deliver(() => action(message));
            }
        }

        private List<Subscription> LiveSubscriptions(Type messageType)
        {
            lock (_subscriptions)
            {
                List<Subscription> list;
                if (!_subscriptions.TryGetValue(messageType, out list))
                    return new List<Subscription>();
                list.RemoveAll(s => s.Action == null);
                return list.ToList();
            }
        }
    }
}
