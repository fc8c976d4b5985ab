/*
 * Configures the MvvmCross Android app, and supplies its launcher splash screen and a binding that
 * sends data from the view to the view model. Setup registers shared services in the Mvx container
 * in two phases. InitializeFirstChance sets up the globals, version tracking and data access.
 * InitializeLastChance runs after the base setup and adds dialogs, downloads, audio, billing and
 * licensing. Later registrations resolve earlier ones, so the app-values singleton must be
 * registered before anything reads AppValues. Setup also adds the view assemblies, layout
 * namespace prefixes and custom binding targets that the binder uses when it inflates layouts.
 */
using System;
using MvvmCross.Core.ViewModels;
using MvvmCross.Droid.Views;
using MvvmCross.Binding.Droid.Target;
using Android.Support.Design.Widget;
using Peltetix.Droid.Persian.Controls;
using Android.Support.V4.Widget;
using Android.Support.V7.Widget;
using InAppBilling.Core;
using InAppBilling.Core.Abstracts;
using InAppBilling.Droid.Impls;
using MvvmCross.Binding.Bindings.Target.Construction;
using MvvmCross.Droid.Support.V7.RecyclerView;
using MvvmCross.Platform;
using Peltetix.Cross.Core.Tasks.Contracts;
using MvvmCross.Platform.Plugins;
using Peltetix.Plugins.Dialogs.Core.Contracts;
using Syberex.Common;
using Syberex.Core;
using Syberex.Core.Torrorex;
using Syberex.Core.Services;
using Syberex.DataAccess;
using Syberex.Droid.Bindings;
using Syberex.Droid.Controls;
using Syberex.Droid.Torrorex;
using System.Collections.Generic;
using System.Reflection;
using System.Threading.Tasks;
using MvvmCross.Plugins.Sqlite.Droid;
using Peltetix.Plugins.Dialogs.Droid.Impls;
using Syberex.Droid.Platform;
using SupportToolbar = Android.Support.V7.Widget.Toolbar;
using PersianToolbar = Peltetix.Droid.Persian.Controls.PToolbar;
using PersianTextView =Peltetix.Droid.Persian.Controls.PTextView;
using CrossImageView = Peltetix.Cross.Droid.Controls.IcImageView;
using SupportCardView = Android.Support.V7.Widget.CardView;
using Torrorex.Shared.Enums;
using Akavache;
using Peltetix.Plugin.VersionManager.Core;
using Peltetix.Plugin.VersionManager.Core.Contracts;
using Torrorex.Shared.Api.Services.Contracts;
using MvvmCross.Droid.Platform;
using Peltetix.Cross.Droid.Tasks;
using Peltetix.Cross.Shared.Contracts;
using Peltetix.Plugin.DownloadManager.Droid.Impls;
using Peltetix.Plugin.VersionManager.Droid;
using Android.Views;
using Android.Content.PM;
using MvvmCross.Platform.Droid.Platform;
using MvvmCross.Droid.Support.V7.AppCompat;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Widget;
using Java.Lang;

namespace Syberex.Droid
{
    public class Setup : MvxAndroidSetup
    {
        public Setup(Context applicationContext) : base(applicationContext)
        {
            // Names the thread that constructs Setup, so it can be told apart in thread listings.
            System.Threading.Thread.CurrentThread.Name = "Main Thread";
        }

        /// <summary>
        /// Resolved on every access rather than cached, so it works only after
        /// InitializeFirstChance has registered IAppSpecificValues; reading it earlier would fail
        /// to resolve.
        /// </summary>
        private IAppSpecificValues AppValues => Mvx.Resolve<IAppSpecificValues>();

        protected override void InitializeFirstChance()
        {
            // One globals object backs both interfaces, so the app-specific values and the
            // Peltetix globals read the same state.
            var globals = new DroidZakeranGlobals();
            Mvx.RegisterSingleton<IAppSpecificValues>(globals);
            Mvx.RegisterSingleton<IPeltetixAppGlobals>(globals);
            // AppValues.AppId is read here, which depends on the registration just above; the
            // registered factory returns this same instance, and tracking is started on it.
            var versionManager = new VersionManagerImpl("https://api.selneto.example", AppValues.AppId, new DownloadManagerImpl());
            Mvx.RegisterSingleton<IVersionManager>(() => versionManager);
            versionManager.Track();
            Mvx.RegisterSingleton<IBrimelorRateUsTask>(() => new BrimelorDroidRateUsTask());
            // The data service is constructed now and kept as a singleton, so its dependencies
            // must already be registered at this point.
            Mvx.ConstructAndRegisterSingleton<IDataService, DroidSqliteDataService>();
        }

        protected override void InitializeLastChance()
        {
            // The base setup runs first so that its services exist before the registrations below.
            base.InitializeLastChance();
            var dialogService = new PeltetixDroidDialogService();
            Mvx.RegisterSingleton<IPeltetixDialogService>(dialogService);
            var downloadManager = new DownloadManager();
            Mvx.RegisterSingleton<Core.Services.IDownloadManager>(downloadManager);
            Mvx.ConstructAndRegisterSingleton<IAudioService, DroidAudioServiceImp>();
            // RegisterType with a factory builds a new SMS manager on every resolve, unlike the
            // singletons around it; the Telegram tasks below behave the same way.
            Mvx.RegisterType<ITorrorexSmsManager>(()=>new TorrorexDroidSmsManager());

            // Akavache names its cache storage from this value, so it has to be set before the
            // caches are first used.
            BlobCache.ApplicationName = AppValues.PackageName;

            Mvx.RegisterType<IPeltetixTelegramTasks>(()=>new PeltetixDroidTelegramTasks());

            // The billing service gets a key that CreatePk builds from the app's segments, an
            // order array and a list of names.
            Mvx.RegisterSingleton<IBillingService>(()=>new BazaarBillingService(
                BazaarBillingService.CreatePk(
                    AppValues.GetPkSegments(),
                    new[] { 3, 1, 2, 0 },
                    new[]
                    {
                        "PK_SEGMENT_1",
                        "PK_SEGMENT_2",
                        "PK_SEGMENT_3",
                        "PK_SEGMENT_4",
                        "PK_SEGMENT_5",
                        "PK_SEGMENT_6",
                        "PK_SEGMENT_7",
                        "PK_SEGMENT_8"
                    })));
            // Resolving here runs the factory above at once, so billing is created and its
            // initialisation is started during setup rather than on first use; the returned task
            // is not awaited.
            var billingService = Mvx.Resolve<IBillingService>();
            billingService.InitializeAsync();
            // Each completed purchase is reported as a Purchasing action that carries its product
            // id and purchase token; the reporting service is resolved inside the handler, at the
            // time the event fires.
            billingService.Purchased +=
                (s, e) =>
                {
                    Mvx.Resolve<ITorrorexReportingRestService>()
                        .TryRegisterAction(UserActions.Purchasing,
                            $"ProductId:{e.Purchase.ProductId},Token:{e.Purchase.PurchaseToken}");
                };
            // The license manager is created on first resolve, so the rest services it takes need
            // only be registered by then; it receives the device id and the allowed daily trial
            // usage count.
            Mvx.RegisterSingleton<ILicenseManager>(
                () =>
                    new BaseLicenseManager(Mvx.Resolve<ICommonRestService>(),Mvx.Resolve<ITorrorexReportingRestService>(),
                        Mvx.Resolve<IAppSpecificValues>().DeviceId, AppValues.AllowedDailyTrialUsageCount));
        }

        public override void LoadPlugins(IMvxPluginManager pluginManager)
        {
            base.LoadPlugins(pluginManager);
        }
        protected override IMvxApplication CreateApp()
        {
            return new App();
        }
        protected override MvvmCross.Platform.Platform.IMvxTrace CreateDebugTrace()
        {
            return new DebugTrace();
        }

        protected override IMvxAndroidViewPresenter CreateViewPresenter()
        {
            // The presenter gets the extended view assembly list below.
            return new Presenter(AndroidViewAssemblies);
        }

        protected override IEnumerable<Assembly> AndroidViewAssemblies
        {
            get
            {
                // Adds the assemblies of the toolbar, Persian controls, image view, drawer,
                // floating action button, recycler view and card view, so that layouts can inflate
                // these types by name.
                var list = (List<Assembly>)base.AndroidViewAssemblies;
                list.Add(typeof(SupportToolbar).Assembly);
                list.Add(typeof(PersianToolbar).Assembly);
                list.Add(typeof(PersianTextView).Assembly);
                list.Add(typeof(CrossImageView).Assembly);
                list.Add(typeof(DrawerLayout).Assembly);
                list.Add(typeof(FloatingActionButton).Assembly);
                list.Add(typeof(MvxRecyclerView).Assembly);
                list.Add(typeof(SupportCardView).Assembly);
                list.Add(typeof(SupportToolbar).Assembly);
                return list;
            }
        }
        protected override IDictionary<string, string> ViewNamespaceAbbreviations
        {
            get
            {
                // Prefixes such as Brimelor let layouts name controls from these namespaces in short
                // form.
                var dict = base.ViewNamespaceAbbreviations;
                dict.Add("Brimelor", "Syberex.Droid.Controls");
                dict.Add("Pcs", "peltetix.droid.persian.controls");
                dict.Add("Cross", "peltetix.cross.droid.controls");
                return dict;
            }
        }
        protected override void FillTargetFactories(IMvxTargetBindingFactoryRegistry registry)
        {
            // StatusBackground binds on any View through DownloadStatusTargetBinding, while
            // TbIsBusy applies only to ProgressBar targets; both are registered before the base
            // factories are filled.
            registry.RegisterCustomBindingFactory<View>("StatusBackground",x=>new DownloadStatusTargetBinding(x));

            registry.RegisterCustomBindingFactory("TbIsBusy", (ProgressBar x) => new ToolbarBusyIndicatorTBinding(x));
            base.FillTargetFactories(registry);
        }
    }

    /// <summary>
    /// Launcher activity in portrait with the splash theme; NoHistory keeps it off the back stack
    /// once the app moves on, so Back does not return to it.
    /// </summary>
    [Android.App.Activity(Label = "@string/app_name",MainLauncher = true, Icon = "@drawable/icon", Theme = "@style/AppTheme.Splash",NoHistory = true,ScreenOrientation = ScreenOrientation.Portrait)]
    public class SplashScreen
        : MvvmCross.Droid.Views.MvxSplashScreenActivity
    {
        /// <summary>
        /// Shows the Acvt_Splash layout while the MvvmCross splash activity completes setup.
        /// </summary>
        public SplashScreen()
            : base(Resource.Layout.Acvt_Splash)
        {
          
        }
        protected override void OnCreate(Bundle bundle)
        {
            // On Lollipop and later the status bar is made opaque and the window draws the system
            // bar backgrounds; the flags are set before base.OnCreate inflates the content.
            if (Build.VERSION.SdkInt >= BuildVersionCodes.Lollipop)
            {
                Window.ClearFlags(WindowManagerFlags.TranslucentStatus);
                Window.AddFlags(WindowManagerFlags.DrawsSystemBarBackgrounds);
            }
            base.OnCreate(bundle);
        }
        protected override void OnResume()
        {
            base.OnResume();
            // Sets the slide animations for the transition into this screen.
            OverridePendingTransition(Resource.Animation.slide_in_right, Resource.Animation.slide_out_left);

        }

        protected override void OnPause()
        {
            base.OnPause();
            // Sets the slide-out animations for the transition that happens as the splash is
            // paused.
            OverridePendingTransition(Resource.Animation.slide_out_left, Resource.Animation.slide_out_right);
        }
    }


    /// <summary>
    /// Reports a TextView's background colour, as RRGGBB hex, to the bound property whenever the
    /// view's text changes.
    /// </summary>
    public class TempBinding : MvxAndroidTargetBinding
    {
        private readonly TextView _target;
        public TempBinding(object target)
            : base(target)
        {
            // A target that is not a TextView leaves _target null, and the binding then never
            // subscribes.
            _target = target as TextView;
        }

        public override MvvmCross.Binding.MvxBindingMode DefaultMode
        {
            // Values flow only from view to source, so SetValueImpl below has nothing to write.
            get { return MvvmCross.Binding.MvxBindingMode.OneWayToSource; }
        }

        public override Type TargetType
        {
            get { return typeof(string); }
        }

        protected override void SetValueImpl(object target, object value)
        {
        }


        public override void SubscribeToEvents()
        {
            if (_target != null)
            {
                _target.TextChanged += _target_TextChanged;
            }
        }

        private async void _target_TextChanged(object sender, EventArgs e)
        {
            // Each text change waits 800 ms before it reads the background, so the colour reported
            // is the one at that later moment; several quick changes each send their own value.
            await Task.Delay(800);
            string hexColor = string.Empty;
            if (_target?.Background is ColorDrawable colorDrawable)
            {
                var color = colorDrawable.Color;
                // ToHexString of an ARGB int drops leading zeros, so it is padded to eight digits;
                // dropping two leaves RRGGBB, e.g. ff336699 becomes 336699.
                hexColor = Integer.ToHexString(color).PadLeft(8, '0').Substring(2);

            }
            else
                hexColor= string.Empty;
           // An empty string is sent when there is no background, or it is not a colour.
           FireValueChanged(hexColor);
        }

        protected override void Dispose(bool isDisposing)
        {
            // Removing the handler stops the TextView from keeping this binding alive through the
            // event after disposal.
            base.Dispose(isDisposing);
            if (_target != null)
            {
                _target.TextChanged -= _target_TextChanged;
            }
        }
    }
}
