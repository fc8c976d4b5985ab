// Stand-in for ReactiveUI 6 over System.Reactive: RxApp's main-thread scheduler, ReactiveList and
// derived collections, ReactiveCommand, WhenAnyValue and InvokeCommand, as the app calls them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;

namespace ReactiveUI
{
    public static class RxApp
    {
        private static IScheduler _mainThreadScheduler;

        /// <summary>
        /// The UI thread's scheduler: that of the synchronization context in force where it is first
        /// asked for (the UI thread), else the task pool.
        /// </summary>
        public static IScheduler MainThreadScheduler
        {
            // Fixed by whichever thread first reads it, falling back to the task pool without a
            // synchronization context; ReactiveUI targets the platform's main thread regardless.
            get => _mainThreadScheduler ?? (_mainThreadScheduler = SynchronizationContext.Current != null
                ? new SynchronizationContextScheduler(SynchronizationContext.Current)
                : (IScheduler)DefaultScheduler.Instance);
            set => _mainThreadScheduler = value;
        }
    }

    public class ReactiveList<T> : ObservableCollection<T>
    {
        public void AddRange(IEnumerable<T> items)
        {
            foreach (var item in items.ToList())
                Add(item);
        }
    }

    public interface IReactiveDerivedList<out T> : IReadOnlyList<T>, INotifyCollectionChanged, IDisposable
    {
    }

    /// <summary>A read-only list kept in step with its source: the filtered items, each mapped once.</summary>
    internal sealed class ReactiveDerivedList<TSource, T> : ObservableCollection<T>, IReactiveDerivedList<T>
    {
        private readonly IEnumerable<TSource> _source;
        private readonly Func<TSource, T> _selector;
        private readonly Func<TSource, bool> _filter;
        private readonly List<Tuple<TSource, T>> _mapped = new List<Tuple<TSource, T>>();

        public ReactiveDerivedList(IEnumerable<TSource> source, Func<TSource, T> selector, Func<TSource, bool> filter)
        {
            _source = source;
            _selector = selector;
            _filter = filter ?? (x => true);
            ((INotifyCollectionChanged)source).CollectionChanged += OnSourceChanged;
            Reset();
        }

        private void OnSourceChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Only a single item appended at the end is applied in place; any other change
            // rebuilds the whole list with a reset, whereas ReactiveUI updates only the affected
            // items.
            if (e.Action == NotifyCollectionChangedAction.Add && e.NewItems.Count == 1 && e.NewStartingIndex == _source.Count() - 1)
            {
                var item = (TSource)e.NewItems[0];
                if (_filter(item))
                {
                    var mapped = _selector(item);
                    _mapped.Add(Tuple.Create(item, mapped));
                    Add(mapped);
                }
                return;
            }
            Reset();
        }

        private void Reset()
        {
            var previous = _mapped.ToList();
            _mapped.Clear();
            ClearItems();
            foreach (var item in _source.Where(_filter).ToList())
            {
                var known = previous.FirstOrDefault(x => ReferenceEquals(x.Item1, item));
                var mapped = known != null ? known.Item2 : _selector(item);
                _mapped.Add(Tuple.Create(item, mapped));
                Add(mapped);
            }
        }

        public void Dispose() => ((INotifyCollectionChanged)_source).CollectionChanged -= OnSourceChanged;
    }

    public static class ReactiveCollectionMixins
    {
        public static IReactiveDerivedList<TNew> CreateDerivedCollection<T, TNew>(this ObservableCollection<T> This,
            Func<T, TNew> selector, Func<T, bool> filter = null)
            => new ReactiveDerivedList<T, TNew>(This, selector, filter);
    }

    public static class ReactiveCommand
    {
        public static ReactiveCommand<object> Create(IObservable<bool> canExecute = null)
            => new ReactiveCommand<object>(canExecute, x => Observable.Return(x));

        /// <summary>
        /// The scheduler is ignored, so results arrive on the thread the task completes on, not on
        /// RxApp.MainThreadScheduler as in ReactiveUI.
        /// </summary>
        public static ReactiveCommand<T> CreateAsyncTask<T>(Func<object, Task<T>> executeAsync, IScheduler scheduler = null)
            => new ReactiveCommand<T>(null, x => Observable.FromAsync(() => executeAsync(x)));
    }

    /// <summary>
    /// A command whose results are an observable: each execution's result, its busy state and the
    /// exceptions it throws are each published; one execution runs at a time.
    /// </summary>
    public class ReactiveCommand<T> : IObservable<T>, ICommand, IDisposable
    {
        private readonly Func<object, IObservable<T>> _execute;
        private readonly Subject<T> _results = new Subject<T>();
        private readonly BehaviorSubject<bool> _isExecuting = new BehaviorSubject<bool>(false);
        /// <summary>
        /// Exceptions with no subscriber here are dropped; ReactiveUI passes them to
        /// RxApp.DefaultExceptionHandler, which rethrows.
        /// </summary>
        private readonly Subject<Exception> _thrownExceptions = new Subject<Exception>();
        private bool _canExecute = true;

        public ReactiveCommand(IObservable<bool> canExecute, Func<object, IObservable<T>> execute)
        {
            _execute = execute;
            canExecute?.Subscribe(x =>
            {
                _canExecute = x;
                CanExecuteChanged?.Invoke(this, EventArgs.Empty);
            });
        }

        public event EventHandler CanExecuteChanged;

        public IObservable<bool> IsExecuting => _isExecuting.DistinctUntilChanged();

        public IObservable<Exception> ThrownExceptions => _thrownExceptions;

        public bool CanExecute(object parameter) => _canExecute && !_isExecuting.Value;

        public void Execute(object parameter) => ExecuteAsync(parameter).Subscribe(_ => { }, _ => { });

        public IObservable<T> ExecuteAsync(object parameter = null)
        {
            _isExecuting.OnNext(true);
            var result = Observable.Defer(() => _execute(parameter))
                .Do(_results.OnNext, ex =>
                {
                    _isExecuting.OnNext(false);
                    _thrownExceptions.OnNext(ex);
                }, () => _isExecuting.OnNext(false))
                .Replay();
            result.Connect();
            return result;
        }

        public IDisposable Subscribe(IObserver<T> observer) => _results.Subscribe(observer);

        public void Dispose()
        {
            _results.Dispose();
            _isExecuting.Dispose();
            _thrownExceptions.Dispose();
        }
    }

    public static class ReactiveCommandMixins
    {
        public static IDisposable InvokeCommand<T>(this IObservable<T> This, ICommand command)
            => This.Subscribe(x =>
            {
                if (command.CanExecute(x))
                    command.Execute(x);
            });
    }

    public static class WhenAnyMixin
    {
        /// <summary>The property's value now and after each change the object reports.</summary>
        public static IObservable<TRet> WhenAnyValue<TSender, TRet>(this TSender This, Expression<Func<TSender, TRet>> property)
            where TSender : INotifyPropertyChanged
        {
            // Only the last member is watched, on the sender itself: x => x.A.B listens for B on
            // the sender, where ReactiveUI follows each link.
            var name = ((MemberExpression)property.Body).Member.Name;
            var getter = property.Compile();
            return Observable.FromEventPattern<PropertyChangedEventHandler, PropertyChangedEventArgs>(
                    h => This.PropertyChanged += h, h => This.PropertyChanged -= h)
                .Where(e => e.EventArgs.PropertyName == name)
                .Select(_ => getter(This))
                .StartWith(getter(This));
        }
    }
}
