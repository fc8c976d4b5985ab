/*
 * Base for view models. It reads the purchase state from LicenseHelper and refreshes it on
 * purchase-change messages. It exposes IsBusy and Title with change notifications and turns an
 * overridable InitAsync into an awaitable InitializationTask. When a subclass sets
 * NeedsInternetConnection, OnNavigationTo subscribes to connectivity changes and shows snackbars
 * for a lost or restored connection until OnPause disposes the subscription. Subclasses hook in
 * through OnIsBusyChanged, OnLicenseUpdated and InitialiseMessenger.
 */
using System;
using System.Threading.Tasks;
using MvvmCross.Core.ViewModels;
using MvvmCross.Platform;
using MvvmCross.Plugins.Messenger;
using Peltetix.Plugins.Dialogs.Core.Contracts;
using Syberex.Core.Helpers;
using Syberex.Common;
using Peltetix.Cross.Core;
using System.Reactive.Linq;
using Torrorex.Shared.Api.Helpers;

namespace Syberex.Core.ViewModels
{
    public abstract class ViewModelBase : MvxViewModel, IPeltetixNavigationAware
    {
        #region Fields
        /// <summary>
        /// This field is static, so it is shared by every view model; a loss seen on one screen
        /// makes the next screen announce the reconnection.
        /// </summary>
        private static bool CurrentConnectionState = true;
        private bool _isBusy;
        private IDisposable _subs;
        /// <summary>
        /// Kept in a field so the messenger subscription stays alive as long as this instance does.
        /// </summary>
        private MvxSubscriptionToken _purchasesSubscription;

        private bool _isAppPruchased;
        /// <summary>
        /// Completed by Init once InitAsync finishes; callers can await InitializationTask to know
        /// that setup is done.
        /// </summary>
        private TaskCompletionSource<object> _initializationTcs =
                new TaskCompletionSource<object>();

        private string _title;
        #endregion
        #region Ctor
        public ViewModelBase()
        {
            _isAppPruchased = LicenseHelper.IsAppPurchased;
            _purchasesSubscription = Mvx.Resolve<IMvxMessenger>()
                                        .SubscribeOnMainThread<Messages.PurchasesChangedMessage>(m =>
                                        {
                                            IsAppPruchased = LicenseHelper.IsAppPurchased;
                                        });
            // Runs during base construction, before any subclass constructor body, so overrides
            // cannot rely on fields that a subclass sets in its own constructor.
            InitialiseMessenger();
        }
        #endregion

        #region Properties
        private IPeltetixDialogService DialogService => Mvx.Resolve<IPeltetixDialogService>();
        public Task InitializationTask => _initializationTcs.Task;
        protected virtual bool NeedsInternetConnection => false;
        public string Title
        {
            get { return _title; }
            set
            {
                _title = value;
                RaisePropertyChanged(()=>Title);
            }
        }
        public bool IsAppPruchased
        {
            get { return _isAppPruchased; }
            set
            {
                // Assigning the current value does nothing: OnLicenseUpdated is not called and no
                // notification is raised.
                if (value == _isAppPruchased) { return; }
                _isAppPruchased = value;
                OnLicenseUpdated();
                RaisePropertyChanged(() => IsAppPruchased);
            }
        }

        public virtual bool IsBusy
        {
            get { return _isBusy; }
            set
            {
                if (_isBusy == value) { return; }
                _isBusy = value;
                OnIsBusyChanged();
                RaisePropertyChanged(() => IsBusy);
            }
        }
        #endregion
        #region Methods
        /// <summary>
        /// Because this is async void, an exception from InitAsync leaves the task source
        /// uncompleted and InitializationTask pending.
        /// </summary>
        public async void Init()
        {
            await InitAsync();
            _initializationTcs.TrySetResult(null);
        }
        protected virtual async Task InitAsync()
        {
            await Task.FromResult<object>(null); // do nothing
        }
        public virtual void Close()
        {
            Close(this);
        }
        protected virtual void OnIsBusyChanged()
        {
        }
        protected virtual void OnLicenseUpdated()
        {
        }
        protected virtual void InitialiseMessenger()
        {
        }
        #region Navigation
        public virtual void OnNavigationTo()
        {
            if (NeedsInternetConnection)
            {
                // DistinctUntilChanged drops repeated states, and Throttle passes a state only
                // after 1.3 s without a newer one. For example, going offline and back online
                // within 1 s emits only the online value, and since the stored state is still
                // true, no snackbar appears.
                _subs = ConnectionHelper.ConnectionObservable.DistinctUntilChanged().Throttle(TimeSpan.FromMilliseconds(1300)).Subscribe(x =>
                {
                    if (!x)
                    {
                        DialogService.ShowSnackBar("اتصال با اینترنت برقرار نمی باشد ...", Peltetix.Plugins.Dialogs.Core.Enums.ToastLenght.Long, Peltetix.Plugins.Dialogs.Core.Enums.PeltetixDialogStyles.INTERNET_OFF);
                    }
                    else
                    {
                        // Reconnection is announced only after a loss was recorded, so the first
                        // online value stays silent.
                        if (!CurrentConnectionState)
                        {
                            DialogService.ShowSnackBar("اتصال با اینترنت برقرار شد ...", Peltetix.Plugins.Dialogs.Core.Enums.ToastLenght.Long, Peltetix.Plugins.Dialogs.Core.Enums.PeltetixDialogStyles.INTERNET_ON);
                        }
                    }
                    CurrentConnectionState = x;
                });
            }
    
        }

        public virtual void OnPause()
        {
            // Ends the connectivity subscription; the null-conditional is needed because screens
            // without NeedsInternetConnection never create one.
            _subs?.Dispose();
        }
        public virtual void OnNavigationFrom()
        {
        }
        #endregion
        #endregion
    }
}
