// Stand-in for MvvmCross's Android platform: the setup that joins the app to the device, the
// splash screen that runs it, activities and fragments that take their view models from
// navigation requests, and the fragments presenter that shows each view model's view.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Support.V7.App;
using Android.Views;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Binding.Bindings.Target.Construction;
using MvvmCross.Binding.Droid.BindingContext;
using MvvmCross.Core.ViewModels;
using MvvmCross.Core.Views;
using MvvmCross.Droid.Shared.Attributes;
using MvvmCross.Droid.Support.V4;
using MvvmCross.Droid.Views;
using MvvmCross.Platform;
using MvvmCross.Platform.Core;
using MvvmCross.Platform.Droid;
using MvvmCross.Platform.Droid.Platform;
using MvvmCross.Platform.IoC;
using MvvmCross.Platform.Platform;
using MvvmCross.Platform.Plugins;
using Newtonsoft.Json;

namespace MvvmCross.Platform.Droid
{
    public interface IMvxAndroidGlobals
    {
        Context ApplicationContext { get; }
        Assembly ExecutableAssembly { get; }
    }
}

namespace MvvmCross.Platform.Droid.Platform
{
    public interface IMvxAndroidCurrentTopActivity
    {
        Activity Activity { get; }
    }
}

namespace MvvmCross.Platform.Plugins
{
    public interface IMvxPluginManager
    {
    }
}

namespace MvvmCross.Droid.Shared.Caching
{
    /// <summary>Whether a fragment is kept for reuse; this stand-in creates fragments anew.</summary>
    public interface IMvxCachedFragmentInfo
    {
        Type FragmentType { get; }
    }
}

namespace MvvmCross.Droid.Shared.Attributes
{
    /// <summary>Shows a fragment's view model inside the view of its parent activity's view model, in a container.</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class MvxFragmentAttribute : Attribute
    {
        public MvxFragmentAttribute(Type parentActivityViewModelType, int fragmentContentId, bool addToBackStack = false)
        {
            ParentActivityViewModelType = parentActivityViewModelType;
            FragmentContentId = fragmentContentId;
            AddToBackStack = addToBackStack;
        }

        public Type ParentActivityViewModelType { get; }
        public int FragmentContentId { get; }
        public bool AddToBackStack { get; }
        public bool IsCacheableFragment { get; set; }
    }
}

namespace MvvmCross.Plugins.Sqlite.Droid
{
    /// <summary>Databases live in the app's databases folder on the device.</summary>
    public class MvxDroidSqliteConnectionFactory : MvxSqliteConnectionFactoryBase
    {
        public override string GetPlattformDatabasePath(string databaseName) => Application.Context.GetDatabasePath(databaseName).Path;
    }
}

namespace MvvmCross.Droid.Views
{
    public interface IMvxAndroidView : IMvxBindingContextOwner
    {
        IMvxViewModel ViewModel { get; set; }
    }

    public interface IMvxAndroidViewPresenter
    {
        void Show(MvxViewModelRequest request);
        void ChangePresentation(MvxPresentationHint hint);
    }

    public interface IMvxAndroidViewModelRequestTranslator
    {
        Intent GetIntentFor(MvxViewModelRequest request);
    }

    /// <summary>Finds the activity of each view model among the view assemblies, and carries the request in its intent.</summary>
    public class MvxAndroidViewsContainer : IMvxAndroidViewModelRequestTranslator
    {
        public const string ExtrasKey = "MvxLaunchData";
        private readonly List<Type> _views;

        public MvxAndroidViewsContainer(IEnumerable<Assembly> assemblies)
        {
            _views = assemblies.Distinct().SelectMany(a => a.GetTypes()).Where(t => !t.IsAbstract && ViewModelTypeOf(t) != null).ToList();
        }

        /// <summary>The view model type a view is for, from its generic base such as MvxAppCompatActivity&lt;T&gt;.</summary>
        public static Type ViewModelTypeOf(Type viewType)
        {
            for (var type = viewType; type != null; type = type.BaseType)
                if (type.IsGenericType && type.GetGenericArguments().Length == 1 && typeof(IMvxViewModel).IsAssignableFrom(type.GetGenericArguments()[0])
                    && (typeof(Activity).IsAssignableFrom(type) || typeof(Android.Support.V4.App.Fragment).IsAssignableFrom(type)))
                    return type.GetGenericArguments()[0];
            return null;
        }

        public Type GetViewType(Type viewModelType, bool fragment)
            => _views.FirstOrDefault(v => ViewModelTypeOf(v) == viewModelType && fragment == typeof(Android.Support.V4.App.Fragment).IsAssignableFrom(v));

        public Intent GetIntentFor(MvxViewModelRequest request)
        {
            var viewType = GetViewType(request.ViewModelType, false) ?? throw new KeyNotFoundException("no view for " + request.ViewModelType.Name);
            var intent = new Intent(Application.Context, viewType);
            intent.PutExtra(ExtrasKey, JsonConvert.SerializeObject(new { ViewModelType = request.ViewModelType.AssemblyQualifiedName, request.ParameterValues }));
            return intent;
        }

        public static MvxViewModelRequest RequestFrom(Intent intent, Type defaultViewModelType)
        {
            var data = intent?.GetStringExtra(ExtrasKey);
            if (data == null)
                return new MvxViewModelRequest(defaultViewModelType, null, null, null);
            var launch = JsonConvert.DeserializeAnonymousType(data, new { ViewModelType = "", ParameterValues = new Dictionary<string, string>() });
            return new MvxViewModelRequest(Type.GetType(launch.ViewModelType), new MvxBundle(launch.ParameterValues), null, null);
        }
    }

    public class MvxAndroidViewPresenter : IMvxAndroidViewPresenter
    {
        public MvxAndroidViewPresenter(IEnumerable<Assembly> androidViewAssemblies)
        {
        }

        protected Activity Activity => Mvx.Resolve<IMvxAndroidCurrentTopActivity>().Activity;

        public virtual void Show(MvxViewModelRequest request) => Show(Mvx.Resolve<IMvxAndroidViewModelRequestTranslator>().GetIntentFor(request));

        protected virtual void Show(Intent intent) => Activity.StartActivity(intent);

        public virtual void ChangePresentation(MvxPresentationHint hint)
        {
            if (hint is MvxClosePresentationHint close)
                Close(close.ViewModelToClose);
        }

        /// <summary>Closes the view showing the view model: its fragment, or else its activity.</summary>
        public virtual void Close(IMvxViewModel viewModel)
        {
            foreach (var activity in ActivityThread.Activities.ToList())
            {
                if ((activity as IMvxAndroidView)?.ViewModel == viewModel)
                {
                    activity.Finish();
                    return;
                }
                var fragment = (activity as Android.Support.V4.App.FragmentActivity)?.SupportFragmentManager.Fragments
                    .OfType<MvxFragment>().FirstOrDefault(f => f.ViewModel == viewModel);
                if (fragment != null)
                {
                    fragment.FragmentManager.BeginTransaction().Remove(fragment).Commit();
                    return;
                }
            }
        }
    }

    /// <summary>Hands navigation to the presenter on the main thread.</summary>
    public class MvxAndroidViewDispatcher : IMvxViewDispatcher, IMvxMainThreadDispatcher
    {
        /// <summary>
        /// maskExceptions is never read, so an exception thrown by the action reaches the caller or
        /// the looper. In MvvmCross, true makes the dispatcher catch and trace the exception
        /// instead.
        /// </summary>
        public bool RequestMainThreadAction(Action action, bool maskExceptions = true)
        {
            if (Looper.MainLooper.IsCurrentThread)
                action();
            else
                Looper.MainLooper.Post(action);
            return true;
        }

        public bool ShowViewModel(MvxViewModelRequest request) => RequestMainThreadAction(() => Mvx.Resolve<IMvxAndroidViewPresenter>().Show(request));

        public bool ChangePresentation(MvxPresentationHint hint) => RequestMainThreadAction(() => Mvx.Resolve<IMvxAndroidViewPresenter>().ChangePresentation(hint));
    }

    public abstract class MvxSplashScreenActivity : Activity
    {
        private readonly int _resourceId;

        protected MvxSplashScreenActivity(int resourceId)
        {
            _resourceId = resourceId;
        }

        /// <summary>Shows the splash layout and runs the app's setup away from the UI thread, then starts the app.</summary>
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            SetContentView(_resourceId);
            var setup = MvvmCross.Droid.Platform.MvxAndroidSetup.Instance ?? MvvmCross.Droid.Platform.MvxAndroidSetup.Create(GetType().Assembly, ApplicationContext);
            Task.Run(() => setup.EnsureInitialized()).ContinueWith(t =>
            {
                if (t.IsFaulted)
                    throw t.Exception.InnerException;
                Mvx.Resolve<IMvxAppStart>().Start();
            }, TaskScheduler.FromCurrentSynchronizationContext());
        }
    }
}

namespace MvvmCross.Droid.Platform
{
    using MvvmCross.Droid.Shared.Presenter;

    public abstract class MvxAndroidSetup
    {
        private readonly object _lock = new object();
        private bool _initialized;

        protected MvxAndroidSetup(Context applicationContext)
        {
            ApplicationContext = applicationContext;
        }

        public static MvxAndroidSetup Instance { get; private set; }

        public Context ApplicationContext { get; }

        /// <summary>The app's Setup: the class deriving from this one in the app's assembly.</summary>
        internal static MvxAndroidSetup Create(Assembly appAssembly, Context context)
            => Instance = (MvxAndroidSetup)Activator.CreateInstance(appAssembly.GetTypes().First(t => typeof(MvxAndroidSetup).IsAssignableFrom(t) && !t.IsAbstract), context);

        private class Globals : IMvxAndroidGlobals, IMvxAndroidCurrentTopActivity
        {
            public Context ApplicationContext { get; set; }
            public Assembly ExecutableAssembly { get; set; }
            public Activity Activity => ActivityThread.TopActivity;
        }

        private class PluginManager : IMvxPluginManager
        {
        }

        public void EnsureInitialized()
        {
            lock (_lock)
            {
                if (_initialized)
                    return;
                Initialize();
                _initialized = true;
            }
        }

        protected virtual void Initialize()
        {
            MvxSimpleIoCContainer.Initialize();
            var globals = new Globals { ApplicationContext = ApplicationContext, ExecutableAssembly = GetType().Assembly };
            Mvx.RegisterSingleton<IMvxAndroidGlobals>(globals);
            Mvx.RegisterSingleton<IMvxAndroidCurrentTopActivity>(globals);
            var dispatcher = new MvxAndroidViewDispatcher();
            Mvx.RegisterSingleton<IMvxMainThreadDispatcher>(dispatcher);
            Mvx.RegisterSingleton<IMvxViewDispatcher>(dispatcher);
            var trace = CreateDebugTrace();
            if (trace != null)
                Mvx.RegisterSingleton(trace);
            InitializeFirstChance();
            LoadPlugins(new PluginManager());
            var app = CreateApp();
            Mvx.RegisterSingleton(app);
            Mvx.RegisterSingleton<IMvxViewModelLoader>(new MvxViewModelLoader());
            var assemblies = AndroidViewAssemblies.ToList();
            Mvx.RegisterSingleton<IMvxAndroidViewModelRequestTranslator>(new MvxAndroidViewsContainer(assemblies));
            Mvx.RegisterSingleton(CreateViewPresenter());
            var registry = new MvxTargetBindingFactoryRegistry();
            FillTargetFactories(registry);
            Mvx.RegisterSingleton<IMvxTargetBindingFactoryRegistry>(registry);
            var abbreviations = ViewNamespaceAbbreviations;
            LayoutInflater.ViewTypeResolver = name => ResolveViewType(name, abbreviations, assemblies);
            app.Initialize();
            InitializeLastChance();
        }

        /// <summary>A layout element such as "Mvx.MvxListView" or "Brimelor.AudioPlayerView", by its namespace abbreviation.</summary>
        private static Type ResolveViewType(string name, IDictionary<string, string> abbreviations, List<Assembly> assemblies)
        {
            var dot = name.IndexOf('.');
            if (dot < 0 || !abbreviations.TryGetValue(name.Substring(0, dot), out var ns))
                return null;
            var fullName = ns + name.Substring(dot);
            return assemblies.Distinct().SelectMany(a => a.GetTypes()).FirstOrDefault(t => string.Equals(t.FullName, fullName, StringComparison.OrdinalIgnoreCase));
        }

        protected virtual void InitializeFirstChance()
        {
        }

        protected virtual void InitializeLastChance()
        {
        }

        /// <summary>The plugins the app uses: the messenger and the Sqlite connection factory.</summary>
        public virtual void LoadPlugins(IMvxPluginManager pluginManager)
        {
            // pluginManager is not used; this stub registers the messenger and the Sqlite
            // connection factory directly as singletons. MvvmCross loads plugins through the
            // plugin manager instead.
            Mvx.RegisterSingleton<MvvmCross.Plugins.Messenger.IMvxMessenger>(new MvvmCross.Plugins.Messenger.MvxMessengerHub());
            Mvx.RegisterSingleton<MvvmCross.Plugins.Sqlite.IMvxSqliteConnectionFactory>(new MvvmCross.Plugins.Sqlite.Droid.MvxDroidSqliteConnectionFactory());
        }

        protected abstract IMvxApplication CreateApp();

        protected virtual IMvxTrace CreateDebugTrace() => null;

        protected virtual IMvxAndroidViewPresenter CreateViewPresenter() => new MvxFragmentsPresenter(AndroidViewAssemblies);

        protected virtual IEnumerable<Assembly> AndroidViewAssemblies => new List<Assembly>
        {
            typeof(View).Assembly,
            typeof(MvvmCross.Binding.Droid.Views.MvxListView).Assembly,
            GetType().Assembly
        };

        protected virtual IDictionary<string, string> ViewNamespaceAbbreviations => new Dictionary<string, string>
        {
            { "Mvx", "MvvmCross.Binding.Droid.Views" }
        };

        protected virtual void FillTargetFactories(IMvxTargetBindingFactoryRegistry registry)
        {
        }
    }
}

namespace MvvmCross.Droid.Shared.Presenter
{
    /// <summary>
    /// Shows a view model with an [MvxFragment] view inside its parent view model's activity, starting
    /// that activity first when it is not in front; any other view model in its own activity.
    /// </summary>
    public class MvxFragmentsPresenter : MvxAndroidViewPresenter
    {
        private readonly List<Type> _fragments;
        private readonly List<MvxViewModelRequest> _pending = new List<MvxViewModelRequest>();

        public MvxFragmentsPresenter(IEnumerable<Assembly> androidViewAssemblies) : base(androidViewAssemblies)
        {
            _fragments = androidViewAssemblies.Distinct().SelectMany(a => a.GetTypes())
                .Where(t => t.GetCustomAttribute<MvxFragmentAttribute>() != null).ToList();
        }

        public override void Show(MvxViewModelRequest request)
        {
            var fragmentType = _fragments.FirstOrDefault(f => MvxAndroidViewsContainer.ViewModelTypeOf(f) == request.ViewModelType);
            if (fragmentType == null)
            {
                base.Show(request);
                return;
            }
            var attribute = fragmentType.GetCustomAttribute<MvxFragmentAttribute>();
            var host = ActivityThread.Activities.LastOrDefault(a => (a as IMvxAndroidView)?.ViewModel?.GetType() == attribute.ParentActivityViewModelType);
            if (host != null && host.Window.DecorView.FindViewById(attribute.FragmentContentId) != null)
            {
                ShowFragment((Android.Support.V4.App.FragmentActivity)host, fragmentType, attribute, request);
                return;
            }
            _pending.Add(request);
            if (host == null)
                base.Show(new MvxViewModelRequest(attribute.ParentActivityViewModelType, null, null, request.RequestedBy));
        }

        /// <summary>Shows the fragments waiting for this activity, now that its content is set.</summary>
        public void OnActivityCreated(Android.Support.V4.App.FragmentActivity activity)
        {
            foreach (var request in _pending.ToList())
            {
                var fragmentType = _fragments.First(f => MvxAndroidViewsContainer.ViewModelTypeOf(f) == request.ViewModelType);
                var attribute = fragmentType.GetCustomAttribute<MvxFragmentAttribute>();
                if ((activity as IMvxAndroidView)?.ViewModel?.GetType() != attribute.ParentActivityViewModelType)
                    continue;
                _pending.Remove(request);
                ShowFragment(activity, fragmentType, attribute, request);
            }
        }

        private static void ShowFragment(Android.Support.V4.App.FragmentActivity activity, Type fragmentType, MvxFragmentAttribute attribute, MvxViewModelRequest request)
        {
            var fragment = (MvxFragment)Activator.CreateInstance(fragmentType);
            fragment.ViewModel = Mvx.Resolve<IMvxViewModelLoader>().LoadViewModel(request, null);
            // AddToBackStack is never read, so the replace is never added to the back stack and
            // Back does not return to the fragment it replaced. In MvvmCross, a true
            // AddToBackStack puts the transaction on the back stack.
            activity.SupportFragmentManager.BeginTransaction().Replace(attribute.FragmentContentId, fragment, fragmentType.Name).Commit();
        }
    }
}

namespace MvvmCross.Droid.Support.V4
{
    public class MvxFragment : Android.Support.V4.App.Fragment, IMvxBindingContextOwner
    {
        private IMvxViewModel _viewModel;

        public MvxFragment()
        {
            BindingContext = new MvxAndroidBindingContext(null, null);
        }

        public MvxFragment(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : this()
        {
        }

        public IMvxBindingContext BindingContext { get; set; }

        public object DataContext
        {
            get => BindingContext.DataContext;
            set => BindingContext.DataContext = value;
        }

        public IMvxViewModel ViewModel
        {
            get => _viewModel;
            set
            {
                _viewModel = value;
                DataContext = value;
                OnViewModelSet();
            }
        }

        public virtual void OnViewModelSet()
        {
        }

        /// <summary>Prepares the binding context with the fragment's inflater; the view comes from BindingInflate.</summary>
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            BindingContext = new MvxAndroidBindingContext(Activity, new MvxSimpleLayoutInflaterHolder(inflater), ViewModel);
            return null;
        }

        public override void OnDestroy()
        {
            BindingContext.ClearAllBindings();
            base.OnDestroy();
        }
    }

    public class MvxFragment<TViewModel> : MvxFragment where TViewModel : class, IMvxViewModel
    {
        public new TViewModel ViewModel
        {
            get => (TViewModel)base.ViewModel;
            set => base.ViewModel = value;
        }
    }
}

namespace MvvmCross.Droid.Support.V7.AppCompat
{
    using MvvmCross.Droid.Shared.Presenter;

    /// <summary>An activity whose view model comes from the navigation request in its intent, and whose layouts bind to it.</summary>
    public class MvxAppCompatActivity : AppCompatActivity, IMvxAndroidView
    {
        private IMvxViewModel _viewModel;

        public IMvxBindingContext BindingContext { get; set; }

        public object DataContext
        {
            get => BindingContext?.DataContext;
            set => BindingContext.DataContext = value;
        }

        public IMvxViewModel ViewModel
        {
            get => _viewModel;
            set
            {
                _viewModel = value;
                DataContext = value;
                OnViewModelSet();
            }
        }

        protected virtual Type ViewModelType => MvxAndroidViewsContainer.ViewModelTypeOf(GetType());

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            BindingContext = new MvxAndroidBindingContext(this, new MvxSimpleLayoutInflaterHolder(LayoutInflater));
            // The bundle only reaches the base class, and LoadViewModel always gets null saved
            // state. A view model is therefore never rebuilt from state saved before the activity
            // was recreated, unlike MvvmCross, which passes the state saved in the bundle.
            ViewModel = Mvx.Resolve<IMvxViewModelLoader>().LoadViewModel(MvxAndroidViewsContainer.RequestFrom(Intent, ViewModelType), null);
        }

        protected override void OnPostCreate(Bundle savedInstanceState)
        {
            base.OnPostCreate(savedInstanceState);
            (Mvx.Resolve<IMvxAndroidViewPresenter>() as MvxFragmentsPresenter)?.OnActivityCreated(this);
        }

        public override void SetContentView(int layoutResId) => SetContentView(this.BindingInflate(layoutResId, null));

        protected virtual void OnViewModelSet()
        {
        }

        protected override void OnDestroy()
        {
            BindingContext?.ClearAllBindings();
            base.OnDestroy();
        }
    }

    public class MvxAppCompatActivity<TViewModel> : MvxAppCompatActivity where TViewModel : class, IMvxViewModel
    {
        public new TViewModel ViewModel
        {
            get => (TViewModel)base.ViewModel;
            set => base.ViewModel = value;
        }
    }

    /// <summary>An activity of fragments; this stand-in keeps no fragment cache.</summary>
    public class MvxCachingFragmentCompatActivity<TViewModel> : MvxAppCompatActivity<TViewModel> where TViewModel : class, IMvxViewModel
    {
    }

    public class MvxActionBarDrawerToggle : ActionBarDrawerToggle
    {
        public MvxActionBarDrawerToggle(Activity activity, Android.Support.V4.Widget.DrawerLayout drawerLayout, Android.Support.V7.Widget.Toolbar toolbar,
            int openDrawerContentDescRes, int closeDrawerContentDescRes)
            : base(activity, drawerLayout, toolbar, openDrawerContentDescRes, closeDrawerContentDescRes)
        {
        }
    }
}
