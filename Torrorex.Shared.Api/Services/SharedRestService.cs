using System;
using System.Net.Http;
using System.Reactive.Linq;
using System.Threading.Tasks;
using ModernHttpClient;
using Refit;
using Torrorex.Shared.Api.Contracts;
using Torrorex.Shared.Api.Helpers;
using Torrorex.Shared.Api.Models;
using Torrorex.Shared.Api.Models.Responses;
using Torrorex.Shared.Api.Services.Contracts;
using Torrorex.Shared.Models.Account;
using Torrorex.DataAccess.Models;

namespace Torrorex.Shared.Api.Services
{
	public class SharedRestService :  ISharedRestService
    {
		/// <summary>
		/// Instance of _accountRestService
		/// </summary>
		private IAccountApi _accountRestService;

		/// <summary>
		/// Creates an instnace of SharedRestService
		/// </summary>
		/// <param name="apiBaseUrl">The website with the API</param>
		public SharedRestService(string apiBaseUrl)
		{
			_accountRestService = RestService.For<IAccountApi>(new HttpClient(new NativeMessageHandler())
			{
				BaseAddress = new System.Uri(apiBaseUrl)
			}, new RefitSettings(new NewtonsoftJsonContentSerializer()));
		}
		
		/// <summary>
		/// Starts an authentication process 
		/// </summary>
		/// <returns>The validation status returned by the server.</returns>
		/// <param name="userName">User's user name</param>
		/// <param name="password">User's password</param>
		public async Task<AccountValidationStatus> AuthenticateUserAsync(string userName, string password)
		{
			//First check if there is a connection
			ConnectionHelper.ThrowIfNoConnection();

			// The 8 second timeout applies to each attempt, and Retry(2) means two subscriptions
			// in total, so a failing call can take about 16 seconds before the error surfaces.
			var resp = await _accountRestService.AuthenticateUser(new AuthenticateRequest { UserName = userName, Password = password }).Timeout(TimeSpan.FromSeconds(8)).Retry(2);
			// The server's numeric status code is cast directly, so it must match the
			// AccountValidationStatus values.
			return (AccountValidationStatus)resp.StatusCode;

		}


		/// <summary>
		/// The response is not examined; this returns normally whenever the request succeeds within
		/// the timeout and retries.
		/// </summary>
		public async Task ReqeustUpdatingVerifiedMobileNumber(string userName, string password, string mobileNumber)
		{
			ConnectionHelper.ThrowIfNoConnection();

			await _accountRestService.UpdateMobileNumber(new UpdateMobileNumberRequest
			{
				UserName = userName,
				Password = password,
				MobileNumber = mobileNumber,
			}).Timeout(TimeSpan.FromSeconds(8)).Retry(2);
		}

		/// <summary>
		/// Requests to have an Active Code sent to a new mobile number
		/// </summary>
		/// <returns>Tuple with a set of values: int: status, string: Message</returns>
		public async Task<Tuple<int, string>> RequestActivationCodeAsync(string userName, string password, string mobileNumber)
        {
			ConnectionHelper.ThrowIfNoConnection();

             // The same timeout and retry policy as sign-in: two attempts of at most 8 seconds
             // each.
             var validFeedback = await _accountRestService.ValidateMobileNumber(new ValidateMobileNumberRequest { UserName = userName, Password = password, MobileNumber = mobileNumber}).Timeout(TimeSpan.FromSeconds(8)).Retry(2);

             // A status code of 0 is treated as a server-side failure and raised as a
             // ServerSideException instead of being returned.
             if (validFeedback.StatusCode == 0)
                throw new Exceptions.ServerSideException();

           
            // Item1 is the non-zero status and Item2 is the activation code the server sent back.
            return new Tuple<int, string>(validFeedback.StatusCode, validFeedback.ActivationCode);
        }

        /// <summary>
        /// Adds a score on server's side
        /// </summary>
        /// <returns>The final sum</returns>
        public async Task<int> AddScoreAsync(string userName, string password, int score)
        {
            ConnectionHelper.ThrowIfNoConnection();

            // ScoreGift is the amount added, and the response carries the resulting total, not the
            // amount sent.
            var resp = await _accountRestService.AddScore(new AddScoreRequest { UserName = userName, Password = password, ScoreGift = score }).Timeout(TimeSpan.FromSeconds(8)).Retry(2);
            return resp.Score;
        }




    }
}
