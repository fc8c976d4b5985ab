/*
 * Runs the purchase screen. The constructor fills Body with the free-version limits, including the
 * allowed daily usage count, and logs a visit to this page. Two commands, buy and check previous
 * purchases, follow the same path. Each sets IsBusy, confirms the billing connection through
 * EnsureConnectedOrNotifyError, calls the billing service and reports the outcome in a dialog.
 * Failures become error dialogs rather than escaping. Every IsBusy change re-queries both
 * commands' CanExecute, so both are disabled while either runs. A successful purchase also
 * publishes PurchasesChangedMessage and closes the view.
 */
using System;
using System.Threading.Tasks;
using InAppBilling.Core.Abstracts;
using Peltetix.Cross.Core.Contracts;
using Peltetix.Plugins.Dialogs.Core.Contracts;
using Peltetix.Plugins.Dialogs.Core.Enums;
using MvvmCross.Core.ViewModels;
using MvvmCross.Platform;
using MvvmCross.Plugins.Messenger;
using Torrorex.Shared.Api.Exceptions;
using Torrorex.Shared.Api.Services.Contracts;
using Torrorex.Shared.Enums;
using Syberex.Common;
using Syberex.Core.Messages;

namespace Syberex.Core.ViewModels
{
    public class BillingViewModel : ViewModelBase, IPeltetixCloseable
    {
        private readonly IPeltetixDialogService _dialogService;
        private readonly IBillingService _billingService;
        private MvxCommand _buyAppCommand;
        private MvxCommand _checkPrevPurchusesCommand;
        private string _body;
        private string _priceComment;
        /// <summary>
        /// Resolved from the MvvmCross container on each access instead of being injected; here it
        /// is read only while the constructor builds Body.
        /// </summary>
        private IAppSpecificValues AppValues
        {
            get { return Mvx.Resolve<IAppSpecificValues>(); }
        }
        protected override bool NeedsInternetConnection { get { return true; }}
        public IBillingService BillingService { get { return _billingService; } }

        public string Body
        {
            get { return _body; }
            set
            {
                _body = value;
                RaisePropertyChanged(() => Body);
            }
        }
        
        /// <summary>
        /// Created on first access and cached, so bindings and OnIsBusyChanged always raise events
        /// on the same instance.
        /// </summary>
        public MvxCommand BuyAppCommand
        {
            get
            {
                return _buyAppCommand ??
                       (_buyAppCommand = new MvxCommand(BuyAppExecute, CanBuyAppExecute));
            }
        }

        public MvxCommand CheckPrevPurchusesCommand
        {
            get
            {
                return _checkPrevPurchusesCommand ??
                       (_checkPrevPurchusesCommand = new MvxCommand(CheckPrevPurchusesExecute,
                           CanCheckPrevPurchusesExecute));
            }
        }

        /// <summary>
        /// Is false while busy; OnIsBusyChanged makes bound controls ask again whenever IsBusy
        /// flips.
        /// </summary>
        private bool CanBuyAppExecute()
        {
            return !IsBusy;
        }

        public string PriceComment
        {
            get { return _priceComment; }
            set
            {
                _priceComment = value;
                RaisePropertyChanged(() => PriceComment);
            }
        }
        
        public BillingViewModel(IPeltetixDialogService dialogService,
            IBillingService billingService)
        {
            _dialogService = dialogService;
            _billingService = billingService;

            // Body is HTML-style markup whose {0} placeholder gets AllowedDailyTrialUsageCount,
            // the per-day cap on plays and downloads; with a value of 5 the text reads "at most 5
            // per day".
            Body = string.Format("<b>محدودیت های نسخه رایگان برنامه :</b><br>- وجود محدودیت روزانه در تعداد دفعات پخش و دانلود فایلها ( حداکثر {0} مورد در هر روز ) .</br><br>- نمایش دکمه خرید در صفحه اصلی .", AppValues.AllowedDailyTrialUsageCount);

            // Records a VisitPage action tagged "Page:Purchase" once, when the view model is
            // constructed.
            Mvx.Resolve<ITorrorexReportingRestService>()
                .TryRegisterAction(UserActions.VisitPage, "Page:Purchase");
        }

        /// <summary>
        /// Is async void because MvxCommand takes a plain Action; the catch blocks keep exceptions
        /// from escaping to the caller.
        /// </summary>
        private async void BuyAppExecute()
        {
            try
            {
                // Setting IsBusy fires OnIsBusyChanged, disabling both commands until the finally
                // block clears it.
                IsBusy = true;
                var connected = await EnsureConnectedOrNotifyError();
                // The helper has already shown its error dialog, so this just exits; finally still
                // resets IsBusy.
                if (!connected) return;

                var billingAvailablity = await _billingService.EnsureConnectedAsync();
                var messenger = Mvx.Resolve<IMvxMessenger>();

                // If the purchase throws, the message below is not published, the view stays open
                // and a catch block shows the error.
                await _billingService.PurchaseProductAsync(Product.NoAds);

                messenger.Publish(new PurchasesChangedMessage(this));
                _dialogService.ContextLayout = DialogContextLayout.FullScreen;
                // The thank-you dialog depends on the bool returned by the second
                // EnsureConnectedAsync call; when it is false the screen closes without a message.
                if (billingAvailablity)
                {
                    _dialogService.ShowMessageDialog("تشکر", "پرداخت انجام شد. چنانچه محدودیت سرویس ها برای دستگاه شما برطرف نشد به نوار نوتیفیکیشن رفته و روی پیغام موجود جهت بررسی اطلاعاتتان کلیک نمائید.", "تایید");
                }
                Close(this);
            }
            catch (ServiceNotAvailableException ce)
            {
                // A missing billing service gets its own message, asking the user to install or
                // update the store app, instead of the generic connection error.
                await _dialogService.ShowMessageDialog("خطا در برقراری ارتباط", "لطفا از نصب و به روز بودن برنامه بازار بر روی دستگاه خود اطمینان حاصل نمائید", "تایید");
            }
            catch (Exception ex)
            {
                await _dialogService.ShowMessageDialog("خطا", "خطا در برقراری ارتباط", "تایید");
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Waits 300 ms and then connects to billing. Any exception becomes an Info-style dialog
        /// plus false, so callers only branch on the bool.
        /// </summary>
        private async Task<bool> EnsureConnectedOrNotifyError()
        {
            await Task.Delay(300);
            try
            {
               await _billingService.EnsureConnectedAsync();
                return true;
            }
            catch (ServiceNotAvailableException serviceNotAvailableException)
            {
                await _dialogService.ShowMessageDialog("خطا در برقراری ارتباط", "لطفا از نصب و به روز بودن برنامه بازار بر روی دستگاه خود اطمینان حاصل نمائید", "تایید", PeltetixDialogStyles.Info);
                return false;
            }
            catch (Exception ex)
            {
                await _dialogService.ShowMessageDialog("خطا", "خطا در برقراری ارتباط", "تایید", PeltetixDialogStyles.Info);
                return false;
            }
        }

        private bool CanCheckPrevPurchusesExecute()
        {
            return !IsBusy;
        }

        /// <summary>
        /// Reloads purchases and lets the result pick the dialog. True says the item is already
        /// bought and the app should be reopened; false says it has not been bought yet.
        /// </summary>
        private async void CheckPrevPurchusesExecute()
        {
            try
            {
                IsBusy = true;
                var connected = await EnsureConnectedOrNotifyError();
                if (!connected) return;

                var isPurchased = await _billingService.ReloadPurchasedProductsAsync();
                if (isPurchased)
                {
                    await _dialogService.ShowMessageDialog("پیغام", "کالای مورد نظر خریداری شده است. لطفا مجددا برنامه را باز کنید.", "تایید", PeltetixDialogStyles.Info);
                }
                else
                {
                    await _dialogService.ShowMessageDialog("پیغام", "محصول جاری تاکنون برای شما خریداری نشده است.", "تایید", PeltetixDialogStyles.Info);
                }
                
                await _billingService.ReloadPurchasedProductsAsync();
            }
            catch (ServiceNotAvailableException ce)
            {
                await _dialogService.ShowMessageDialog("خطا در برقراری ارتباط", "لطفا از نصب و به روز بودن برنامه بازار بر روی دستگاه خود اطمینان حاصل نمائید", "تایید");
            }
            catch (Exception ex)
            {
                await _dialogService.ShowMessageDialog("خطا", "خطا در برقراری ارتباط", "تایید");
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Raising CanExecuteChanged on both commands makes bound controls re-evaluate their
        /// !IsBusy checks.
        /// </summary>
        protected override void OnIsBusyChanged()
        {
            base.OnIsBusyChanged();
            BuyAppCommand.RaiseCanExecuteChanged();
            CheckPrevPurchusesCommand.RaiseCanExecuteChanged();
        }
    }
}
