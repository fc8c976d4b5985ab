/*
 * Drives account activation: the activate command prompts for a mobile number, validates the
 * credentials in LoginRequest together with that number through the account service, asks the
 * service to store the verified number, then saves the login info, shows a success toast and
 * closes the view. IsBusy is set around each service call, and its setter re-evaluates whether the
 * activate command may run. Failures travel as exceptions up to ActivateExecute, which collects
 * their messages into a list and shows them in a single error dialog. The register command only
 * opens a web page, and the first navigation shows a help dialog after a short delay.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MvvmCross.Core.ViewModels;
using Peltetix.Plugins.Dialogs.Core.Contracts;
using System.Windows.Input;
using Peltetix.Cross.Core.Contracts;
using System.Threading.Tasks;
using Syberex.DataAccess.Api;
using Torrorex.Shared.Models.Account;
using Torrorex.Shared.Api.Services.Contracts;
using Torrorex.Shared.Api.Exceptions;
using System.Text;
using Peltetix.Plugins.Dialogs.Core.Responses;

namespace Syberex.Core.ViewModels
{
    public class ActivationViewModel : ViewModelBase, IPeltetixCloseable
    {
        readonly ITorrorexAccountService _accountService;
        readonly IPeltetixDialogService _dialogService;
        readonly ISharedRestService _restService;
        #region Props
        /// <summary>
        /// Holds the user name and password used by the validate, update and save steps, so all
        /// three send the same credentials.
        /// </summary>
        public Torrorex.TorrorexLoginRequest LoginRequest { get; set; } = new Torrorex.TorrorexLoginRequest();
        #endregion
        public ActivationViewModel(ITorrorexAccountService accountService, IPeltetixDialogService dialogService, ISharedRestService restService)
        {
            _accountService = accountService;
            _dialogService = dialogService;
            _restService = restService;
        }

        public override bool IsBusy
        {
            get
            {
                return base.IsBusy;
            }

            set
            {
                base.IsBusy = value;
                // Without this notification, controls bound to ActivateCommand would not re-query
                // CanActivateExecute, and their enabled state would lag behind IsBusy.
                ActivateCommand.RaiseCanExecuteChanged();
            }
        }

        protected override bool NeedsInternetConnection => true;

        #region Commands
        MvxCommand _registerUserCommand;
        public MvxCommand RegisterUserCommand => _registerUserCommand
            ?? (_registerUserCommand = new MvxCommand(RegisterUserExecute));

        void RegisterUserExecute()
        {
            ChangePresentation(new ShowWebPagePresentationHint("http://portal.example/user/register/"));
        }


        MvxCommand _activateCommand;
        public MvxCommand ActivateCommand => _activateCommand
            ?? (_activateCommand = new MvxCommand(ActivateExecute, CanActivateExecute));

        /// <summary>
        /// The command is disabled only while IsBusy is true. During the mobile-number prompt
        /// IsBusy is still false.
        /// </summary>
        private bool CanActivateExecute() => !IsBusy;

        /// <summary>
        /// async void: a TorrorexActivationProcessException, a refusal from the server
        /// (ServerSideException) or a request that fails on the way (no connection, a network error)
        /// reaches the error dialog.
        /// </summary>
        async void ActivateExecute()
        {
            List<string> errorList = new List<string>();
            try
            {
                await HandleNotActivatedUser();
            }
            catch (TorrorexActivationProcessException exception)
            {
                // IsBusy is not reset here because the only place that throws this exception does
                // so after IsBusy has already been set back to false.
                errorList.Add(exception.Message);
            }
            catch (ServerSideException)
            {
                IsBusy = false;
                errorList.Add("Validate MobileNumber - Server Error");
            }
            catch (Exception)
            {
                IsBusy = false;
                errorList.Add("Validate MobileNumber - Connection Error");
            }

            // An empty list becomes an empty string. A successful or cancelled run therefore shows
            // no dialog.
            var result = GetFormattedErrorMessage(errorList);
            if (!string.IsNullOrEmpty(result))
            {
                await _dialogService.ShowMessageDialog("خطا", result, "تایید");
            }
        }

        private async Task HandleNotActivatedUser()
        {
            var mobileNumber = await GetMobileNumberFromUser();
            // Null means the user left the prompt blank, dismissed it or pressed the negative
            // button. The flow stops without any error.
            if (string.IsNullOrEmpty(mobileNumber))
            {
                return;
            }
            // If ValidateAsync throws, ActivateExecute resets IsBusy.
            IsBusy = true;
            var result = await _accountService.ValidateAsync(LoginRequest.UserName, LoginRequest.Password, mobileNumber);
            IsBusy = false;
            // A cancelled validation ends the flow silently, with no error dialog.
            if (result.IsCanceled)
            {
                return;
            }
            if (result.IsValid)
            {
                IsBusy = true;
                // This request runs only after validation succeeds. A false reply becomes an
                // exception that ActivateExecute turns into an error message.
                bool response = await ReqeustUpdatingVerifiedMobileNumber(LoginRequest.UserName, LoginRequest.Password, mobileNumber);
                IsBusy = false;
                if (response)
                {
                    await ActiveAppAsync();
                }
                else
                {
                    throw new TorrorexActivationProcessException("Update MobileNumber - Server Error");
                }
            }
            else if (!result.IsValid)
            {
                await _dialogService.ShowMessageDialog("خطا", result.ValidationError, "تایید");
            }
        }

        private async Task ActiveAppAsync()
        {
            IsBusy = true;
            await _accountService.SaveLoginInfoAsync(LoginRequest.UserName, LoginRequest.Password);
            _dialogService.ShowToast("بخش امتیازگیری با موفقیت فعال گردید.", Peltetix.Plugins.Dialogs.Core.Enums.ToastLenght.Long, Peltetix.Plugins.Dialogs.Core.Enums.PeltetixDialogStyles.Success);
            // Waits 1.6 seconds after the toast before the view closes.
            await Task.Delay(1600);
            IsBusy = false;

            Close();
        }

        private async Task<bool> ReqeustUpdatingVerifiedMobileNumber(string userName, string password, string mobileNumber)
        {
            try
            {
                // The catch only rethrows, so service exceptions reach ActivateExecute unchanged
                // and are sorted there into the server or connection error messages.
                return await _accountService.ReqeustUpdatingVerifiedMobileNumber(userName, password, mobileNumber);
            }
            catch { throw; }
        }

        string GetFormattedErrorMessage(IList<string> errors)
        {
            StringBuilder sbError = new StringBuilder();
            // For ["a","b"], counter starts at 2. "- a" is followed by a blank line because 2 > 1,
            // and counter drops to 1. "- b" gets no blank line, giving "- a", an empty line, then
            // "- b".
            int counter = errors.Count();
            if (counter == 0)
            {
                return string.Empty;
            }
            foreach (var item in errors)
            {
                sbError.AppendLine($"- {item}");
                if (counter-- > 1) sbError.AppendLine();
            }
            return sbError.ToString();
        }

        #endregion

        #region LifeCycle
        /// <summary>
        /// Waits 1.6 seconds after the first navigation, then shows the help message explaining how
        /// to activate or register.
        /// </summary>
        public async void OnFirstNavigationTo()
        {
            await Task.Delay(1600);
            await _dialogService.ShowMessageDialog("راهنما",
                "کاربر گرامی امکان امتیازگیری برای شما فعال نمی باشد. جهت فعال سازی، نام کاربری و رمز عبور خود در سایت نمونه، را وارد نمائید و در صورتی که عضو نمی باشید از طریق دکمه عضویت می توانید اقدام به ثبت نام و فعال سازی نمائید.", "تایید");
        }
        #endregion

        #region Helper
        async Task<string> GetMobileNumberFromUser()
        {
            try
            {
                var promptResult = await _dialogService.ShowPromptDialog("کاربر گرامی، قبل از فعالسازی، لازم است شماره همراه شما پس از اعتبار سنجی در حساب کاربریتان ثبت گردد."
                + " لطفا شماره همراه خود را به دقت در کادر زیر وارد نموده و دکمه ارسال را بزنید. ", new Peltetix.Plugins.Dialogs.Core.Configs.PromptConfig()
                {
                    PositiveText = "تایید",
                    NegativeText = "انصراف",
                    InputType = typeof(int)
                });
                // Blank input counts as a cancel even if the positive button was pressed. Any of
                // these cases returns null, which makes HandleNotActivatedUser stop.
                if (string.IsNullOrWhiteSpace(promptResult.Input) || promptResult.SelectedAction == Peltetix.Plugins.Dialogs.Core.Enums.DialogActions.dismiss
                    || promptResult.SelectedAction == Peltetix.Plugins.Dialogs.Core.Enums.DialogActions.Negative)
                {
                    return null;
                }
                // Trimming removes surrounding whitespace before the number is sent to both the
                // validate and update calls.
                return promptResult?.Input.Trim();
            }
            catch { throw; }
        }

        #endregion
    }

    /// <summary>
    /// Carries a message meant for display. ActivateExecute catches it and shows the message as-is
    /// in the error dialog.
    /// </summary>
    class TorrorexActivationProcessException : Exception
    {
        public TorrorexActivationProcessException(string message) : base(message)
        {
        }
    }
}
