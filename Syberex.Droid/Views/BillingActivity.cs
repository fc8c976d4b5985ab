/*
 * Activity that starts the in-app full-version purchase through the Bazaar billing service. The
 * purchase handler checks the service connection first; if it is not connected, it shows a dialog
 * and closes the activity. Otherwise it launches the purchase flow, and Android later returns the
 * flow's outcome through OnActivityResult, which passes it to the resolved billing service.
 * OnDestroy disconnects that service before the activity is torn down.
 */
using System;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Support.V4.App;
using Android.Support.V4.Widget;
using Android.Support.V7.Widget;
using Android.Widget;
using InAppBilling.Core.Abstracts;
using InAppBilling.Droid.Impls;
using InAppBilling.Droid.Services;
using InAppBilling.Core.enums;
using MvvmCross.Platform;
using Peltetix.Plugins.Dialogs.Core.Contracts;
using Peltetix.Plugins.Dialogs.Core.Enums;
using Syberex.Common;
using Syberex.Core.ViewModels;


namespace Syberex.Droid.Views
{
    [Activity(Label = "خرید برنامه", NoHistory = false, ScreenOrientation = ScreenOrientation.Portrait)]
    public class BillingActivity : CompatActivityBase<BillingViewModel>
    {
        private InAppBillingServiceConnection _serviceConnection;


        /// <summary>
        /// Resolved from the MvvmCross container on every access, not cached.
        /// </summary>
        private IPeltetixDialogService DialogService => Mvx.Resolve<IPeltetixDialogService>();


        private Button _purchaseButton;
        /// <summary>
        /// Looked up lazily and cached. A null lookup, made before the layout is set, is not
        /// stored, so the next access tries again.
        /// </summary>
        public Button PurchaseButton => _purchaseButton ?? (_purchaseButton = FindViewById<Button>(Resource.Id.purchaseButton));

        private Button _checkButton;
        public Button CheckButton => _checkButton ?? (_checkButton = FindViewById<Button>(Resource.Id.checkButton));

      
        protected override int GetContentResourceId()
        {
            return Resource.Layout.BillingLayout;
        }


    

        protected override async void OnCreate(Bundle bundle)
        {

            base.OnCreate(bundle);
        }
    

        async void PurchaseButton_Click(object sender, EventArgs e)
        {
            if (!_serviceConnection.Connected)
            {
                // The dialog is awaited, so Finish only runs after the user dismisses it.
                await DialogService.ShowMessageDialog(
                    "خطا در برقراری ارتباط",
                    "لطفا از نصب و بروز بودن برنامه بازار بر روی دستگاه خود اطمینان حاصل نمائید.",
                    "تایید",
                    PeltetixDialogStyles.SingleButton);
                Finish();
                return;
            }

            try
            {
                // The purchase type string comes from the enum name in lower case: Inapp gives
                // "Inapp", which becomes "inapp".
                _serviceConnection.BillingHelper.LaunchPurchaseFlow(Mvx.Resolve<IAppSpecificValues>().FullVersionSku, PurchaseTypes.Inapp.ToString().ToLower(), "payload");
            }
            catch (Exception ex)
            {
                // A failed launch leaves the activity open, so the user can retry.
                await DialogService.ShowMessageDialog("خطا در فرایند خرید برنامه",
                    "لطفا مجددا سعی نمائید.", "تایید", PeltetixDialogStyles.SingleButton);

                return;
            }

        }





        /// <summary>
        /// The purchase flow's result comes back here and goes to the billing service. The cast
        /// throws if the registered IBillingService is not a BazaarBillingService.
        /// </summary>
        protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {

            ((BazaarBillingService)Mvx.Resolve<IBillingService>()).HandleActivityResult(requestCode, resultCode, data);
        }

        /// <summary>
        /// The billing connection is released before base teardown.
        /// </summary>
        protected override void OnDestroy()
        {
            ((BazaarBillingService)Mvx.Resolve<IBillingService>()).DisconnectIfConnected();
            base.OnDestroy();
        }

    }
}
