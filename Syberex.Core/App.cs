/*
 * Sets up the app when MvvmCross starts it: Initialize registers the start object and the data and
 * REST services in the Mvx container, and AppStart later picks the first screen by platform.
 * Services registered with RegisterSingleton or LazyConstructAndRegisterSingleton are built once,
 * on first resolve, while ISharedRestService is registered as a type, so each resolve builds a new
 * instance.
 */
namespace Syberex.Core
{
    using System.Reactive.Concurrency;
    using MvvmCross.Core.ViewModels;
    using MvvmCross.Platform;
    using global::Torrorex.Shared.Api.Services;
    using global::Torrorex.Shared.Api.Services.Contracts;
    using Syberex.DataAccess;
    using Syberex.DataAccess.Api;
    using Syberex.Core.Helpers;
    using Syberex.DataAccess.Contracts;
    using Syberex.DataAccess.Network;

    public class App : MvxApplication
    {
        public override void Initialize()
        {
            RegisterAppStart(new AppStart());
            // Register Services
            Mvx.RegisterSingleton<IRestDataService>(() => new RestDataService());
            Mvx.RegisterType<ISharedRestService>(() => new SharedRestService("http://api.media-service.example"));
            Mvx.RegisterSingleton<ICommonRestService>(() => new CommonRestServiceImpl("http://api.media-service.example"));
            // The factory runs on first resolve, not here, so it gets its own new
            // ISharedRestService instance rather than one shared with other callers.
            Mvx.RegisterSingleton<ITorrorexAccountService>(() => new TorrorexAccountService(Mvx.Resolve<ISharedRestService>()));
            Mvx.LazyConstructAndRegisterSingleton<ITorrorexReportingRestService, TorrorexReportingRestServiceImpl>();
        }
    }

    public class AppStart : MvxNavigatingObject, IMvxAppStart
    {
        public void Start(object hint = null)
        {
            // Windows opens MainViewModel and returns at once; every other platform opens
            // MadahanViewModel, so exactly one view model is shown.
            if (Mvx.Resolve<Peltetix.Cross.Shared.Contracts.IPeltetixAppGlobals>().Platform == Peltetix.Cross.Shared.Enums.Platforms.Windows)
            {

                this.ShowViewModel<ViewModels.MainViewModel>();
                return;
            }

            this.ShowViewModel<ViewModels.MadahanViewModel>();

        }
    }
}
