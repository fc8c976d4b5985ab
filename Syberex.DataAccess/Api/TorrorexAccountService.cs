/*
 * Keeps a user's account state on the device and connects it to the shared REST service. Login
 * credentials go to Akavache's secure cache under one host key, and the time of the last score
 * registration goes to the local-machine cache. Activation means a stored login exists. Score
 * registration needs that login. It records today's ticks so that CanAddScoreAsync allows one
 * registration per calendar day. Erasing the login also clears the stored ticks.
 */
using System;
using System.Linq;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using Akavache;
using MvvmCross.Platform;
using Peltetix.Plugins.Dialogs.Core.Contracts;
using Torrorex.Shared.Api.Services.Contracts;
using Torrorex.Shared.Models.Account;
using System.Reactive.Linq;
using Torrorex.Shared.Api.Exceptions;

namespace Syberex.DataAccess.Api
{
    public partial class TorrorexAccountService : ITorrorexAccountService
    {
        private readonly ISharedRestService _restService;

        /// <summary>
        /// Cache key for the ticks of the last successful score registration. A missing entry is
        /// reported as -1.
        /// </summary>
        private const string LatestScoreRegistrationTicksKey = "LatestScoreRegistrationTicks";

        public TorrorexAccountService(ISharedRestService restService)
        {
            _restService = restService;
        }

        public bool IsAuthenticated { get; set; }

        public BehaviorSubject<TorrorexUser> CurrentUser { get; set; }

        public BehaviorSubject<int> CurrentScore { get; set; }

        private bool _isValidating;

        /// <summary>
        /// Blocks on GetLoginInfoAsync instead of awaiting it. True only when a stored login can be
        /// read.
        /// </summary>
        public bool Activated => GetLoginInfoAsync().Result != null;

        /// <summary>
        /// Host key shared by every secure-cache login read, save and erase, so all three must use
        /// the same value.
        /// </summary>
        private string _host => "www.selneto.net";

        public async Task<bool> IsActivated()
        {
            var info = await GetLoginInfoAsync();
            return info != null;
        }

        public async Task EraseLoginInfo()
        {
            await BlobCache.Secure.EraseLogin(_host);
            // Clears the daily score record along with the login, so a later CanAddScoreAsync
            // returns true.
            await SetLatestScoreRegistrationTicks(-1);
        }

        public async Task<Torrorex.Shared.Models.Account.AccountValidationStatus> AuthenticateUserAsync(string userName, string password)
        {
            return await _restService.AuthenticateUserAsync(userName, password);
        }

        public async Task<TorrorexMobileValidationResult> ValidateAsync(
            string userName, string password, string mobileNumber)
        {
            var activationInfo = await RequestActivationCodeAsync(userName, password, mobileNumber);

            // An empty code from the server selects the sending-SMS path. Any other code is
            // checked against what the user types in the prompt.
            if (string.IsNullOrEmpty(activationInfo.Item2))
            {
                return await ValidateWithSendingSms(userName, password, mobileNumber, activationInfo.Item2);
            }

            return await ValidateWithReceivedSms(userName, password, mobileNumber, activationInfo.Item2);
        }

        public async Task<bool> ReqeustUpdatingVerifiedMobileNumber(string userName, string password, string mobileNumber)
        {
            try
            {
                await _restService.ReqeustUpdatingVerifiedMobileNumber(userName, password, mobileNumber);
                return true;
            }
            catch (Exception e)
            {
                // Any failure from the service, including network errors, is reported only as
                // false.
                return false;
            }
        }

        private async Task<TorrorexMobileValidationResult> ValidateWithReceivedSms(
            string userName, string password, string mobileNumber, string activationCode)
        {
            var dialog = Mvx.Resolve<IPeltetixDialogService>();
            const string message = @"پیامکی حاوی کد فعالسازی به شماره همراه شما ارسال گردید. لطفا پس از دریافت، کد را در کادر زیر وارد نموده و دکمه فعالسازی را بزنید.";
            var response = await dialog.ShowPromptDialog(message, new Peltetix.Plugins.Dialogs.Core.Configs.PromptConfig()
            {
                PositiveText = "فعالسازی",
                NegativeText = "انصراف",
                InputType = typeof(int)
            });

            var input = response.Input;
            // Null, empty or whitespace input yields a result whose first flag is true and second
            // false, which is distinct from both the match and mismatch results.
            if (string.IsNullOrEmpty(input?.Trim()))
            {
                return new TorrorexMobileValidationResult(mobileNumber, true, false, string.Empty);
            }

            input = input.Trim();
            // Comparison is exact after trimming. For example, " 4821 " matches a code of "4821",
            // but "04821" does not.
            if (input == activationCode.ToString())
            {
                return new TorrorexMobileValidationResult(mobileNumber, false, true, string.Empty);
            }

            return new TorrorexMobileValidationResult(mobileNumber, false, false, string.Empty)
            {
                ValidationError = $"کد وارد شده صحیح نمی باشد."
            };
        }

        private async Task<Tuple<int, string>> RequestActivationCodeAsync(
            string userName, string password, string mobileNumber)
        {
            var info = await _restService.RequestActivationCodeAsync(userName, password, mobileNumber);
            // A zero first item from the server is treated as a server failure and raised as
            // ServerSideException instead of being returned.
            if (info.Item1 == 0)
            {
                throw new ServerSideException();
            }

            return new Tuple<int, string>(info.Item1, info.Item2);
        }

        public async Task SetLatestScoreRegistrationTicks(long value)
        {
            // -1 is the "none" marker: instead of being stored, it removes the entry, which
            // GetLatestScoreRegistrationTicks then reports as -1 again.
            if (value == -1)
            {
                await BlobCache.LocalMachine.Invalidate(LatestScoreRegistrationTicksKey);                
            }
            else
            {
                await BlobCache.LocalMachine.InsertObject(LatestScoreRegistrationTicksKey, value);                
            }
        }

        public async Task<long> GetLatestScoreRegistrationTicks()
        {
            try
            {
                return await BlobCache.LocalMachine.GetObject<long>(LatestScoreRegistrationTicksKey);
            }
            catch (Exception e)
            {
                // Any read failure, such as the key not being in the cache, maps to the -1 "never
                // registered" marker.
                return -1;
            }
        }

        public async Task<TorrorexLoginInfo> GetLoginInfoAsync()
        {
            try
            {
                return await BlobCache.Secure.GetLoginAsync(_host).Select(
                    info => new TorrorexLoginInfo(info.UserName, info.Password));
            }
            catch (Exception e)
            {
                // A missing or unreadable login becomes null. IsActivated, Activated and
                // RegisterScoreAsync all rely on this.
                return null;
            }

        }

        public async Task SaveLoginInfoAsync(string userName, string password)
        {
            await BlobCache.Secure.SaveLogin(userName, password, _host);
        }

        public async Task<bool> CanAddScoreAsync()
        {
            var ticks = await GetLatestScoreRegistrationTicks();
            if (ticks == -1)
                return true;

            // The stored value is DateTime.Today.Ticks, so only the date part matters. A value
            // saved yesterday gives true, and one saved earlier today gives false.
            var date = new DateTime(ticks);
            var today = DateTime.Today;
            return !(
                date.Year == today.Year && date.Month == today.Month && date.Day == today.Day);
        }

        public async Task<int> RegisterScoreAsync(int value)
        {
            var loginInfo = await GetLoginInfoAsync();
            if (loginInfo == null)
                throw new InvalidOperationException("account must be activated first");

            try
            {
                var status = await _restService.AddScoreAsync(loginInfo.UserName, loginInfo.Password, value);
                // Ticks are recorded only after AddScoreAsync returns, so a failed call leaves the
                // day open for another attempt.
                await SetLatestScoreRegistrationTicks(DateTime.Today.Ticks);

                return status;
            }
            catch (Exception e)
            {
                // Any failure is returned as -1 instead of the service's status value.
                return -1;
            }
        }
    }
}
