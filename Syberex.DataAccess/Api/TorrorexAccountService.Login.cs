using System;
using System.Threading.Tasks;
using Torrorex.Shared.Models.Account;

namespace Syberex.DataAccess.Api
{
    public partial class TorrorexAccountService
    {
        /// <summary>
        /// Checks the credentials with the server and keeps them when they are valid. Item2 is the
        /// error shown to the user, empty on success.
        /// </summary>
        public Tuple<bool, string> LoginAsync(string userName, string password)
        {
            var status = AuthenticateUserAsync(userName, password).GetAwaiter().GetResult();
            IsAuthenticated = status == AccountValidationStatus.Valid || status == AccountValidationStatus.Activated;
            if (!IsAuthenticated)
                return new Tuple<bool, string>(false, "نام کاربری یا رمز عبور صحیح نمی باشد.");

            SaveLoginInfoAsync(userName, password).GetAwaiter().GetResult();
            return new Tuple<bool, string>(true, string.Empty);
        }

        /// <summary>
        /// The server answered without a code, so it texts one: after the time that takes, the code
        /// is asked for once more and checked against what the user received.
        /// </summary>
        private async Task<TorrorexMobileValidationResult> ValidateWithSendingSms(
            string userName, string password, string mobileNumber, string activationCode)
        {
            await Task.Delay(Constants.VerifySentSmsDelay);
            var activationInfo = await RequestActivationCodeAsync(userName, password, mobileNumber);
            if (string.IsNullOrEmpty(activationInfo.Item2))
            {
                return new TorrorexMobileValidationResult(mobileNumber, false, false, "کد فعالسازی دریافت نشد، لطفا مجددا سعی نمائید.");
            }

            return await ValidateWithReceivedSms(userName, password, mobileNumber, activationInfo.Item2);
        }
    }
}
