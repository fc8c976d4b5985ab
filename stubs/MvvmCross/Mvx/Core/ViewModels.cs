// Stand-in for MvvmCross.Core.ViewModels: property-change notification, view models and their
// navigation (handed to the registered view dispatcher), the application and its start, commands,
// presentation hints and view model requests.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows.Input;
using MvvmCross.Core.Views;
using MvvmCross.Platform;
using MvvmCross.Core.Platform;
using MvvmCross.Platform.Core;

namespace MvvmCross.Core.ViewModels
{
    public abstract class MvxNotifyPropertyChanged : INotifyPropertyChanged
    {
        private bool _shouldAlwaysRaiseInpcOnUserInterfaceThread = true;

        public event PropertyChangedEventHandler PropertyChanged;

        public bool ShouldAlwaysRaiseInpcOnUserInterfaceThread() => _shouldAlwaysRaiseInpcOnUserInterfaceThread;

        public void ShouldAlwaysRaiseInpcOnUserInterfaceThread(bool value) => _shouldAlwaysRaiseInpcOnUserInterfaceThread = value;

        public void RaisePropertyChanged<T>(Expression<Func<T>> property)
            => RaisePropertyChanged(((MemberExpression)property.Body).Member.Name);

        public void RaisePropertyChanged([CallerMemberName] string whichProperty = "")
            => RaisePropertyChanged(new PropertyChangedEventArgs(whichProperty));

        public void RaisePropertyChanged(PropertyChangedEventArgs changedArgs)
        {
            Action raise = () => PropertyChanged?.Invoke(this, changedArgs);
            if (_shouldAlwaysRaiseInpcOnUserInterfaceThread)
                MvxMainThreadDispatch.Run(raise);
            else
                raise();
        }

        protected void InvokeOnMainThread(Action action) => MvxMainThreadDispatch.Run(action);
    }

    public interface IMvxBundle
    {
        IDictionary<string, string> Data { get; }
    }

    public class MvxBundle : IMvxBundle
    {
        public MvxBundle(IDictionary<string, string> data = null)
        {
            Data = data ?? new Dictionary<string, string>();
        }

        public IDictionary<string, string> Data { get; }
    }

    public class MvxRequestedBy
    {
    }

    public class MvxViewModelRequest
    {
        public MvxViewModelRequest()
        {
        }

        public MvxViewModelRequest(Type viewModelType, IMvxBundle parameterBundle, IMvxBundle presentationBundle,
            MvxRequestedBy requestedBy)
        {
            ViewModelType = viewModelType;
            ParameterValues = parameterBundle?.Data ?? new Dictionary<string, string>();
            PresentationValues = presentationBundle?.Data;
            RequestedBy = requestedBy;
        }

        public Type ViewModelType { get; set; }
        public IDictionary<string, string> ParameterValues { get; set; } = new Dictionary<string, string>();
        public IDictionary<string, string> PresentationValues { get; set; }
        public MvxRequestedBy RequestedBy { get; set; }
    }

    public class MvxViewModelRequest<TViewModel> : MvxViewModelRequest where TViewModel : IMvxViewModel
    {
        public MvxViewModelRequest(IMvxBundle parameterBundle, IMvxBundle presentationBundle, MvxRequestedBy requestedBy)
            : base(typeof(TViewModel), parameterBundle, presentationBundle, requestedBy)
        {
        }
    }

    public class MvxPresentationHint
    {
    }

    public class MvxClosePresentationHint : MvxPresentationHint
    {
        public MvxClosePresentationHint(IMvxViewModel viewModelToClose)
        {
            ViewModelToClose = viewModelToClose;
        }

        public IMvxViewModel ViewModelToClose { get; }
    }

    public abstract class MvxNavigatingObject : MvxNotifyPropertyChanged
    {
        private static IMvxViewDispatcher ViewDispatcher => Mvx.Resolve<IMvxViewDispatcher>();

        protected bool ShowViewModel<TViewModel>(object parameterValuesObject = null) where TViewModel : IMvxViewModel
            => ShowViewModel(typeof(TViewModel), parameterValuesObject);

        protected bool ShowViewModel(Type viewModelType, object parameterValuesObject = null)
            => ViewDispatcher.ShowViewModel(new MvxViewModelRequest(viewModelType,
                new MvxBundle(parameterValuesObject.ToSimplePropertyDictionary()), null, new MvxRequestedBy()));

        protected bool ChangePresentation(MvxPresentationHint hint) => ViewDispatcher.ChangePresentation(hint);
    }

    public interface IMvxViewModel
    {
        void Start();
    }

    public abstract class MvxViewModel : MvxNavigatingObject, IMvxViewModel
    {
        public virtual void Start()
        {
        }

        protected bool Close(IMvxViewModel viewModel) => ChangePresentation(new MvxClosePresentationHint(viewModel));
    }

    public interface IMvxViewModelLoader
    {
        IMvxViewModel LoadViewModel(MvxViewModelRequest request, IMvxBundle savedState);
    }

    /// <summary>
    /// Builds a view model with its constructor's services from the container, calls each public
    /// Init method (a parameter object is read from the request's values), then Start.
    /// </summary>
    public class MvxViewModelLoader : IMvxViewModelLoader
    {
        /// <summary>
        /// The savedState argument is never read, so no ReloadState method is called; the MvvmCross
        /// loader calls ReloadState with a non-null saved state after Init and before Start.
        /// </summary>
        public IMvxViewModel LoadViewModel(MvxViewModelRequest request, IMvxBundle savedState)
        {
            var viewModel = (IMvxViewModel)Mvx.IocConstruct(request.ViewModelType);
            foreach (var init in request.ViewModelType.GetMethods().Where(m => m.Name == "Init" && !m.IsAbstract))
            {
                var parameters = init.GetParameters();
                // Init methods that take an IMvxBundle, or more than one parameter, are skipped
                // here. MvvmCross passes the bundle itself to the first kind and reads each
                // parameter of the second kind by name from the request values.
                if (parameters.Length == 0)
                    init.Invoke(viewModel, null);
                else if (parameters.Length == 1 && !typeof(IMvxBundle).IsAssignableFrom(parameters[0].ParameterType))
                    init.Invoke(viewModel, new[] { request.ParameterValues.Read(parameters[0].ParameterType) });
            }
            viewModel.Start();
            return viewModel;
        }
    }

    public interface IMvxApplication
    {
        void Initialize();
    }

    public abstract class MvxApplication : IMvxApplication
    {
        public virtual void Initialize()
        {
        }

        protected void RegisterAppStart(IMvxAppStart appStart) => Mvx.RegisterSingleton(appStart);

        protected void RegisterAppStart<TViewModel>() where TViewModel : IMvxViewModel
            => RegisterAppStart(new MvxAppStart<TViewModel>());
    }

    public interface IMvxAppStart
    {
        void Start(object hint = null);
    }

    public class MvxAppStart<TViewModel> : MvxNavigatingObject, IMvxAppStart where TViewModel : IMvxViewModel
    {
        public virtual void Start(object hint = null) => ShowViewModel<TViewModel>();
    }

    public interface IMvxCommand : ICommand
    {
        void RaiseCanExecuteChanged();
        void Execute();
        bool CanExecute();
    }

    public interface IMvxAsyncCommand : IMvxCommand
    {
        Task ExecuteAsync(object parameter = null);
    }

    public abstract class MvxCommandBase
    {
        /// <summary>
        /// Handlers are held strongly by this event, while MvvmCross commands by default keep
        /// CanExecuteChanged handlers only through weak references.
        /// </summary>
        public event EventHandler CanExecuteChanged;

        public void RaiseCanExecuteChanged() => MvxMainThreadDispatch.Run(() => CanExecuteChanged?.Invoke(this, EventArgs.Empty));
    }

    public class MvxCommand : MvxCommandBase, IMvxCommand
    {
        private readonly Action _execute;
        private readonly Func<bool> _canExecute;

        public MvxCommand(Action execute, Func<bool> canExecute = null)
        {
            _execute = execute;
            _canExecute = canExecute;
        }

        public bool CanExecute(object parameter) => _canExecute == null || _canExecute();

        public bool CanExecute() => CanExecute(null);

        public void Execute(object parameter)
        {
            if (CanExecute(parameter))
                _execute();
        }

        public void Execute() => Execute(null);
    }

    public class MvxCommand<T> : MvxCommandBase, IMvxCommand
    {
        private readonly Action<T> _execute;
        private readonly Func<T, bool> _canExecute;

        public MvxCommand(Action<T> execute, Func<T, bool> canExecute = null)
        {
            _execute = execute;
            _canExecute = canExecute;
        }

        public bool CanExecute(object parameter) => _canExecute == null || _canExecute(parameter == null ? default(T) : (T)parameter);

        public bool CanExecute() => CanExecute(null);

        public void Execute(object parameter)
        {
            if (CanExecute(parameter))
                _execute(parameter == null ? default(T) : (T)parameter);
        }

        public void Execute() => Execute(null);
    }

    public class MvxAsyncCommand : MvxCommandBase, IMvxAsyncCommand
    {
        private readonly Func<Task> _execute;
        private readonly Func<bool> _canExecute;

        public MvxAsyncCommand(Func<Task> execute, Func<bool> canExecute = null)
        {
            _execute = execute;
            _canExecute = canExecute;
        }

        public bool CanExecute(object parameter) => _canExecute == null || _canExecute();

        public bool CanExecute() => CanExecute(null);

        public async void Execute(object parameter) => await ExecuteAsync(parameter);

        public void Execute() => Execute(null);

        /// <summary>
        /// Nothing tracks running executions, so a second call starts while the first is still
        /// pending and CanExecute does not turn false meanwhile. The MvvmCross async command blocks
        /// concurrent executions by default.
        /// </summary>
        public Task ExecuteAsync(object parameter = null) => CanExecute(parameter) ? _execute() : Task.CompletedTask;
    }
}

namespace MvvmCross.Core.Views
{
    using MvvmCross.Core.ViewModels;

    /// <summary>What view model navigation is handed to; the platform registers it.</summary>
    public interface IMvxViewDispatcher
    {
        bool ShowViewModel(MvxViewModelRequest request);
        bool ChangePresentation(MvxPresentationHint hint);
    }
}

namespace MvvmCross.Core.Platform
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    public static class MvxSimplePropertyDictionaryExtensionMethods
    {
        /// <summary>The public readable properties of an object as strings, as navigation carries them.</summary>
        public static IDictionary<string, string> ToSimplePropertyDictionary(this object input)
        {
            if (input == null)
                return new Dictionary<string, string>();
            return input.GetType().GetProperties().Where(p => p.CanRead && p.GetIndexParameters().Length == 0)
                .ToDictionary(p => p.Name, p => Convert.ToString(p.GetValue(input), System.Globalization.CultureInfo.InvariantCulture));
        }

        /// <summary>Builds an object of the given type from such a dictionary, as a view model's Init receives it.</summary>
        public static object Read(this IDictionary<string, string> data, Type type)
        {
            var result = Activator.CreateInstance(type);
            foreach (var property in type.GetProperties().Where(p => p.CanWrite))
            {
                string text;
                if (data == null || !data.TryGetValue(property.Name, out text) || text == null)
                    continue;
                var target = Nullable.GetUnderlyingType(property.PropertyType) ?? property.PropertyType;
                property.SetValue(result, target.IsEnum
                    ? Enum.Parse(target, text)
                    : Convert.ChangeType(text, target, System.Globalization.CultureInfo.InvariantCulture));
            }
            return result;
        }
    }
}
