/*
 * Task-based account service contract in which every operation takes the user name and password,
 * plus a mobile number or score where needed, so callers pass credentials on each call.
 */
using System.Threading.Tasks;
using Torrorex.Shared.Models.Account;

namespace Torrorex.Shared.Api.Services.Contracts
{
    public interface ISharedRestService
    {
        Task<AccountValidationStatus> AuthenticateUserAsync(string userName, string password);

        Task ReqeustUpdatingVerifiedMobileNumber(string userName, string password, string mobileNumber);

        Task<System.Tuple<int, string>> RequestActivationCodeAsync(string userName, string password, string mobileNumber);

        Task<int> AddScoreAsync(string userName, string password, int score);
    }
}
