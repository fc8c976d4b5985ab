/*
 * Declares the account contract: login and stored credentials, score registration with its timing,
 * activation, and mobile-number validation. CurrentUser and CurrentScore are BehaviorSubjects, so
 * a new subscriber receives the latest value at once and then each later update.
 */
using System;
using System.Threading.Tasks;
using Torrorex.Shared.Models.Account;
using System.Reactive.Subjects;

namespace Syberex.DataAccess.Api
{
    public interface ITorrorexAccountService
    {
        BehaviorSubject<TorrorexUser> CurrentUser { get; set; }

        BehaviorSubject<int> CurrentScore { get; set; }

        /// <summary>
        /// Unlike the other members, this returns its result directly rather than as a Task.
        /// </summary>
        Tuple<bool, string> LoginAsync(string userName, string password);

        Task<TorrorexLoginInfo> GetLoginInfoAsync();

        Task SaveLoginInfoAsync(string userName, string password);

        /// <summary>
        /// Stores a tick count as a long, which GetLatestScoreRegistrationTicks returns.
        /// </summary>
        Task SetLatestScoreRegistrationTicks(long value);

        Task<long> GetLatestScoreRegistrationTicks();

        Task<bool> CanAddScoreAsync();

        Task<int> RegisterScoreAsync(int value);

        Task<bool> IsActivated();

        Task EraseLoginInfo();

        Task<AccountValidationStatus> AuthenticateUserAsync(string userName, string password);

        Task<TorrorexMobileValidationResult> ValidateAsync(string userName, string password, string mobileNumber);

        Task<bool> ReqeustUpdatingVerifiedMobileNumber(string userName, string password, string mobileNumber);
    }
}
