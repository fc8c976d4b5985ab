// Stand-in for MvvmCross.Platform.WeakSubscription: the source holds the handler's target only
// weakly, so a subscriber is not kept alive by what it listens to.
using System;
using System.ComponentModel;
using System.Reflection;

namespace MvvmCross.Platform.WeakSubscription
{
    public sealed class MvxNotifyPropertyChangedEventSubscription : IDisposable
    {
        private readonly WeakReference<INotifyPropertyChanged> _source;
        private readonly WeakReference _target;
        private readonly MethodInfo _method;

        public MvxNotifyPropertyChangedEventSubscription(INotifyPropertyChanged source, EventHandler<PropertyChangedEventArgs> handler)
        {
            _source = new WeakReference<INotifyPropertyChanged>(source);
            _target = handler.Target == null ? null : new WeakReference(handler.Target);
            _method = handler.Method;
            source.PropertyChanged += OnPropertyChanged;
        }

        private void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var target = _target?.Target;
            if (_target != null && target == null)
                Dispose();
            else
                _method.Invoke(target, new[] { sender, e });
        }

        public void Dispose()
        {
            INotifyPropertyChanged source;
            if (_source.TryGetTarget(out source))
                source.PropertyChanged -= OnPropertyChanged;
        }
    }

    public static class MvxWeakSubscriptionExtensionMethods
    {
        public static MvxNotifyPropertyChangedEventSubscription WeakSubscribe(this INotifyPropertyChanged source,
            EventHandler<PropertyChangedEventArgs> eventHandler)
            => new MvxNotifyPropertyChangedEventSubscription(source, eventHandler);
    }
}
