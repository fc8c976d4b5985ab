// Stand-in for MvvmCross's binding: each layout element's MvxBind ("Target Source, Converter=Name,
// Mode=TwoWay; ...") binds a view property, event or custom target to a property path of the
// binding context's data context, kept in step through INotifyPropertyChanged.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Windows.Input;
using Android.Content;
using Android.Util;
using Android.Views;
using Android.Widget;
using MvvmCross.Binding.Bindings.Target.Construction;
using MvvmCross.Platform;
using MvvmCross.Platform.Converters;
using MvvmCross.Platform.Platform;

namespace MvvmCross.Binding
{
    public enum MvxBindingMode
    {
        Default,
        TwoWay,
        OneWay,
        OneTime,
        OneWayToSource
    }

    public interface IMvxTargetBinding : IDisposable
    {
        Type TargetType { get; }
        MvxBindingMode DefaultMode { get; }
        void SetValue(object value);
        void SubscribeToEvents();
        event EventHandler<object> ValueChanged;
    }
}

namespace MvvmCross.Binding.Bindings.Target.Construction
{
    public interface IMvxTargetBindingFactoryRegistry
    {
        void RegisterFactory(Type targetType, string name, Func<object, IMvxTargetBinding> factory);
        IMvxTargetBinding CreateBinding(object target, string name);
    }

    public class MvxTargetBindingFactoryRegistry : IMvxTargetBindingFactoryRegistry
    {
        private readonly List<Tuple<Type, string, Func<object, IMvxTargetBinding>>> _factories = new List<Tuple<Type, string, Func<object, IMvxTargetBinding>>>();

        public void RegisterFactory(Type targetType, string name, Func<object, IMvxTargetBinding> factory) => _factories.Add(Tuple.Create(targetType, name, factory));

        public IMvxTargetBinding CreateBinding(object target, string name)
            => _factories.FirstOrDefault(f => f.Item2 == name && f.Item1.IsInstanceOfType(target))?.Item3(target);
    }

    public static class MvxTargetBindingFactoryRegistryExtensions
    {
        public static void RegisterCustomBindingFactory<TTarget>(this IMvxTargetBindingFactoryRegistry registry, string customName,
            Func<TTarget, IMvxTargetBinding> creator) where TTarget : class
            => registry.RegisterFactory(typeof(TTarget), customName, target => creator((TTarget)target));
    }
}

namespace MvvmCross.Binding.ExtensionMethods
{
    public static class MvxEnumerableExtensions
    {
        public static object ElementAt(this IEnumerable items, int position) => Enumerable.ElementAt(items.Cast<object>(), position);

        public static int GetPosition(this IEnumerable items, object item) => items.Cast<object>().ToList().IndexOf(item);

        public static int Count(this IEnumerable items) => items == null ? 0 : Enumerable.Count(items.Cast<object>());
    }
}

namespace MvvmCross.Binding.BindingContext
{
    public interface IMvxBindingContext
    {
        object DataContext { get; set; }
        void ClearAllBindings();
    }

    public interface IMvxBindingContextOwner
    {
        IMvxBindingContext BindingContext { get; set; }
    }

    /// <summary>The bindings of a view tree to one data context, rebound when the data context changes.</summary>
    public class MvxBindingContext : IMvxBindingContext
    {
        private readonly List<Tuple<object, string>> _descriptions = new List<Tuple<object, string>>();
        private readonly List<IDisposable> _bindings = new List<IDisposable>();
        private object _dataContext;

        public MvxBindingContext(object dataContext = null)
        {
            _dataContext = dataContext;
        }

        public object DataContext
        {
            get => _dataContext;
            set
            {
                _dataContext = value;
                foreach (var binding in _bindings)
                    binding.Dispose();
                _bindings.Clear();
                foreach (var description in _descriptions)
                    Apply(description.Item1, description.Item2);
            }
        }

        /// <summary>Binds the view as its MvxBind text says, now and whenever the data context changes.</summary>
        public void Bind(object view, string description)
        {
            _descriptions.Add(Tuple.Create(view, description));
            Apply(view, description);
        }

        private void Apply(object view, string description)
        {
            foreach (var part in description.Split(';').Select(p => p.Trim()).Where(p => p.Length > 0))
            {
                try
                {
                    _bindings.Add(MvxFullBinding.Create(view, part, _dataContext));
                }
                catch (Exception ex)
                {
                    MvxTrace.Warning("binding '{0}' on {1} failed: {2}", part, view.GetType().Name, ex.Message);
                }
            }
        }

        public void ClearAllBindings()
        {
            foreach (var binding in _bindings)
                binding.Dispose();
            _bindings.Clear();
            _descriptions.Clear();
        }
    }

    /// <summary>One binding: a target on the view kept in step with a path of the data context.</summary>
    internal sealed class MvxFullBinding : IDisposable
    {
        private readonly IMvxTargetBinding _target;
        private readonly MvxSourcePath _source;
        private readonly IMvxValueConverter _converter;
        private readonly object _parameter;
        private readonly MvxBindingMode _mode;
        private bool _updating;

        private MvxFullBinding(IMvxTargetBinding target, MvxSourcePath source, IMvxValueConverter converter, object parameter, MvxBindingMode mode)
        {
            _target = target;
            _source = source;
            _converter = converter;
            _parameter = parameter;
            _mode = mode == MvxBindingMode.Default ? target.DefaultMode : mode;
            // OneTime is handled like OneWay in this stub, so the target keeps following source
            // changes, whereas MvvmCross sets it only once.
            if (_mode != MvxBindingMode.OneWayToSource)
            {
                _source.Changed += UpdateTarget;
                UpdateTarget();
            }
            if (_mode == MvxBindingMode.TwoWay || _mode == MvxBindingMode.OneWayToSource)
            {
                _target.ValueChanged += UpdateSource;
                _target.SubscribeToEvents();
            }
        }

        public static IDisposable Create(object view, string text, object dataContext)
        {
            var pieces = text.Split(',').Select(p => p.Trim()).ToList();
            var head = pieces[0].Split(new[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
            var targetName = head[0];
            var path = head.Length > 1 ? head[1].Trim() : ".";
            // Only Converter, ConverterParameter and Mode are read here, and other options such as
            // FallbackValue are ignored. The parameter stays a raw string with any quotes kept,
            // whereas MvvmCross strips quotes from a quoted parameter.
            var options = pieces.Skip(1).Select(p => p.Split(new[] { '=' }, 2)).ToDictionary(p => p[0].Trim(), p => p.Length > 1 ? p[1].Trim() : null);
            options.TryGetValue("Converter", out var converterName);
            options.TryGetValue("ConverterParameter", out var parameter);
            var mode = options.TryGetValue("Mode", out var modeName) ? (MvxBindingMode)Enum.Parse(typeof(MvxBindingMode), modeName) : MvxBindingMode.Default;
            var converter = converterName == null ? null : MvxValueConverterRegistry.Find(converterName)
                ?? throw new InvalidOperationException("no value converter named " + converterName);
            var target = MvxTargetBindings.Create(view, targetName);
            return new MvxFullBinding(target, new MvxSourcePath(dataContext, path), converter, parameter, mode);
        }

        private void UpdateTarget()
        {
            if (_updating)
                return;
            _updating = true;
            try
            {
                var value = _source.Value;
                if (_converter != null)
                    value = _converter.Convert(value, _target.TargetType, _parameter, CultureInfo.CurrentUICulture);
                _target.SetValue(value);
            }
            catch (Exception ex)
            {
                MvxTrace.Warning("binding to {0} failed: {1}", _target.GetType().Name, (ex.InnerException ?? ex).ToString());
            }
            finally
            {
                _updating = false;
            }
        }

        private void UpdateSource(object sender, object value)
        {
            if (_updating)
                return;
            _updating = true;
            try
            {
                _source.Value = _converter != null ? _converter.ConvertBack(value, _source.ValueType, _parameter, CultureInfo.CurrentUICulture) : value;
            }
            finally
            {
                _updating = false;
            }
        }

        public void Dispose()
        {
            _source.Changed -= UpdateTarget;
            _source.Dispose();
            _target.ValueChanged -= UpdateSource;
            _target.Dispose();
        }
    }

    /// <summary>A property path ("A.B") from a source object, telling of every change along it.</summary>
    internal sealed class MvxSourcePath : IDisposable
    {
        private readonly object _root;
        private readonly string[] _names;
        private readonly List<INotifyPropertyChanged> _observed = new List<INotifyPropertyChanged>();

        public MvxSourcePath(object root, string path)
        {
            _root = root;
            _names = path == "." || path.Length == 0 ? new string[0] : path.Split('.');
            Observe();
        }

        public event Action Changed;

        private void Observe()
        {
            foreach (var observed in _observed)
                observed.PropertyChanged -= OnPropertyChanged;
            _observed.Clear();
            var current = _root;
            foreach (var name in _names)
            {
                if (current == null)
                    break;
                if (current is INotifyPropertyChanged notifying)
                {
                    notifying.PropertyChanged += OnPropertyChanged;
                    _observed.Add(notifying);
                }
                // Each step is looked up as a plain property name, so an indexed step such as
                // Items[0], which MvvmCross supports, finds no property and the path yields null.
                current = current.GetType().GetProperty(name)?.GetValue(current);
            }
        }

        private void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var index = _observed.IndexOf((INotifyPropertyChanged)sender);
            if (index < 0 || !string.IsNullOrEmpty(e.PropertyName) && e.PropertyName != _names[index])
                return;
            Observe();
            Changed?.Invoke();
        }

        private object Owner
        {
            get
            {
                var current = _root;
                for (var i = 0; i < _names.Length - 1 && current != null; i++)
                    current = current.GetType().GetProperty(_names[i])?.GetValue(current);
                return current;
            }
        }

        public Type ValueType => _names.Length == 0 ? typeof(object) : Owner?.GetType().GetProperty(_names.Last())?.PropertyType ?? typeof(object);

        public object Value
        {
            get
            {
                if (_names.Length == 0)
                    return _root;
                var owner = Owner;
                return owner?.GetType().GetProperty(_names.Last())?.GetValue(owner);
            }
            set
            {
                var owner = Owner;
                var property = owner?.GetType().GetProperty(_names.Last());
                if (property?.CanWrite == true)
                    property.SetValue(owner, value);
            }
        }

        public void Dispose()
        {
            foreach (var observed in _observed)
                observed.PropertyChanged -= OnPropertyChanged;
        }
    }

    /// <summary>The app's value converters, by name: a converter class's name less "ValueConverter".</summary>
    public static class MvxValueConverterRegistry
    {
        private static Dictionary<string, IMvxValueConverter> _converters;

        public static IMvxValueConverter Find(string name)
        {
            if (_converters == null)
                _converters = AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic).SelectMany(a =>
                    {
                        try { return a.GetTypes(); }
                        catch (ReflectionTypeLoadException e) { return e.Types.Where(t => t != null).ToArray(); }
                    })
                    .Where(t => typeof(IMvxValueConverter).IsAssignableFrom(t) && !t.IsAbstract && t.GetConstructor(Type.EmptyTypes) != null)
                    .GroupBy(t => t.Name.EndsWith("ValueConverter") ? t.Name.Substring(0, t.Name.Length - "ValueConverter".Length) : t.Name)
                    .ToDictionary(g => g.Key, g => (IMvxValueConverter)Activator.CreateInstance(g.First()));
            return _converters.TryGetValue(name, out var converter) ? converter : null;
        }
    }
}

namespace MvvmCross.Binding.Droid.Target
{
    /// <summary>Base of the app's own Android target bindings.</summary>
    public abstract class MvxAndroidTargetBinding : IMvxTargetBinding
    {
        protected MvxAndroidTargetBinding(object target)
        {
            Target = target;
        }

        public object Target { get; }
        public abstract Type TargetType { get; }
        public virtual MvxBindingMode DefaultMode => MvxBindingMode.OneWay;
        public event EventHandler<object> ValueChanged;

        public void SetValue(object value) => SetValueImpl(Target, value);

        protected abstract void SetValueImpl(object target, object value);

        public virtual void SubscribeToEvents()
        {
        }

        protected void FireValueChanged(object newValue) => ValueChanged?.Invoke(this, newValue);

        public void Dispose() => Dispose(true);

        protected virtual void Dispose(bool isDisposing)
        {
        }
    }
}

namespace MvvmCross.Binding
{
    using MvvmCross.Binding.Droid.Target;

    /// <summary>The targets a binding may name on a view: custom ones, events, and view properties.</summary>
    internal static class MvxTargetBindings
    {
        public static IMvxTargetBinding Create(object view, string name)
        {
            IMvxTargetBindingFactoryRegistry registry;
            if (Mvx.TryResolve(out registry))
            {
                var custom = registry.CreateBinding(view, name);
                if (custom != null)
                    return custom;
            }
            switch (name)
            {
                case "Click" when view is View clickable:
                    return new CommandBinding(clickable, false);
                case "LongClick" when view is View longClickable:
                    return new CommandBinding(longClickable, true);
                case "Visible" when view is View shown:
                    return new DelegateBinding(typeof(bool), v => shown.Visibility = v is bool b && b ? ViewStates.Visible : ViewStates.Gone);
                case "Hidden" when view is View hidden:
                    return new DelegateBinding(typeof(bool), v => hidden.Visibility = v is bool b && b ? ViewStates.Gone : ViewStates.Visible);
                case "Text" when view is TextView text:
                    return new TextBinding(text);
                case "Checked" when view is CompoundButton compound:
                    return new CheckedBinding(compound);
            }
            var property = view.GetType().GetProperty(name) ?? throw new InvalidOperationException($"{view.GetType().Name} has no target {name}");
            return new DelegateBinding(property.PropertyType, v => property.SetValue(view, v == null && property.PropertyType.IsValueType
                ? Activator.CreateInstance(property.PropertyType)
                : property.PropertyType == typeof(string) && v != null ? v.ToString() : v));
        }

        private sealed class DelegateBinding : IMvxTargetBinding
        {
            private readonly Action<object> _set;

            public DelegateBinding(Type type, Action<object> set)
            {
                TargetType = type;
                _set = set;
            }

            public Type TargetType { get; }
            public MvxBindingMode DefaultMode => MvxBindingMode.OneWay;
            public event EventHandler<object> ValueChanged { add { } remove { } }
            public void SetValue(object value) => _set(value);
            public void SubscribeToEvents() { }
            public void Dispose() { }
        }

        /// <summary>A tap runs the command; the view is enabled while the command can run.</summary>
        private sealed class CommandBinding : IMvxTargetBinding
        {
            private readonly View _view;
            private readonly bool _long;
            private ICommand _command;

            public CommandBinding(View view, bool longClick)
            {
                _view = view;
                _long = longClick;
                if (longClick)
                    view.LongClick += OnLongClick;
                else
                    view.Click += OnClick;
            }

            public Type TargetType => typeof(ICommand);
            public MvxBindingMode DefaultMode => MvxBindingMode.OneWay;
            public event EventHandler<object> ValueChanged { add { } remove { } }

            public void SetValue(object value)
            {
                if (_command != null)
                    _command.CanExecuteChanged -= OnCanExecuteChanged;
                _command = value as ICommand;
                if (_command != null)
                    _command.CanExecuteChanged += OnCanExecuteChanged;
                OnCanExecuteChanged(null, EventArgs.Empty);
            }

            private void OnCanExecuteChanged(object sender, EventArgs e)
            {
                if (!_long)
                    _view.Enabled = _command == null || _command.CanExecute(null);
            }

            private void OnClick(object sender, EventArgs e)
            {
                if (_command?.CanExecute(null) == true)
                    _command.Execute(null);
            }

            private void OnLongClick(object sender, View.LongClickEventArgs e) => OnClick(sender, e);

            public void SubscribeToEvents() { }

            public void Dispose()
            {
                _view.Click -= OnClick;
                _view.LongClick -= OnLongClick;
                if (_command != null)
                    _command.CanExecuteChanged -= OnCanExecuteChanged;
            }
        }

        private sealed class TextBinding : IMvxTargetBinding
        {
            private readonly TextView _view;

            public TextBinding(TextView view)
            {
                _view = view;
            }

            public Type TargetType => typeof(string);
            public MvxBindingMode DefaultMode => _view is EditText ? MvxBindingMode.TwoWay : MvxBindingMode.OneWay;
            public event EventHandler<object> ValueChanged;
            public void SetValue(object value) => _view.Text = value?.ToString();
            public void SubscribeToEvents() => _view.TextChanged += OnTextChanged;
            private void OnTextChanged(object sender, Android.Text.TextChangedEventArgs e) => ValueChanged?.Invoke(this, _view.Text);
            public void Dispose() => _view.TextChanged -= OnTextChanged;
        }

        private sealed class CheckedBinding : IMvxTargetBinding
        {
            private readonly CompoundButton _view;

            public CheckedBinding(CompoundButton view)
            {
                _view = view;
            }

            public Type TargetType => typeof(bool);
            public MvxBindingMode DefaultMode => MvxBindingMode.TwoWay;
            public event EventHandler<object> ValueChanged;
            public void SetValue(object value) => _view.Checked = value is bool b && b;
            public void SubscribeToEvents() => _view.CheckedChange += OnChanged;
            private void OnChanged(object sender, CompoundButton.CheckedChangeEventArgs e) => ValueChanged?.Invoke(this, e.IsChecked);
            public void Dispose() => _view.CheckedChange -= OnChanged;
        }
    }
}
