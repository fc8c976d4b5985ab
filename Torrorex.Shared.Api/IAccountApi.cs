/*
 * Declares account endpoints, implemented by Refit, for authenticating, changing and validating a
 * phone number, and adding score. Every call posts its request object as the body and returns the
 * server reply as an observable.
 */
using System;
using Torrorex.Shared.Api.Models;
using Torrorex.Shared.Api.Models.Responses;
using Refit;

namespace Torrorex.Shared.Api
{
    public interface IAccountApi
    {
        [Post("/account/authenticate")]
        IObservable<AuthenticateResponse> AuthenticateUser(
            [Body(BodySerializationMethod.Default)] AuthenticateRequest request);

        [Post("/account/UpdatePhoneNumber")]
        IObservable<UpdateMobileNumberResponse> UpdateMobileNumber(
            [Body(BodySerializationMethod.Default)] UpdateMobileNumberRequest request);

        [Post("/account/addscore")]
        IObservable<AddScoreResponse> AddScore(
            [Body(BodySerializationMethod.Default)] AddScoreRequest request);

        /// <summary>
        /// Only this method uses the validation path instead of the account path.
        /// </summary>
        [Post("/validation/validatePhoneNumber")]
        IObservable<ValidateMobileNumberResponse> ValidateMobileNumber(
            [Body(BodySerializationMethod.Default)]ValidateMobileNumberRequest request);
    }
}
