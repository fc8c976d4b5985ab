using System;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Torrorex.Shared.Api.Exceptions;

namespace Torrorex.Shared.Api.Exts
{
    /// <summary>
    /// Extension methods over ICommonApi for reading the server clock.
    /// </summary>
    public static class CommonRestServiceExts
    {
        /// <summary>
        /// Strict variant: fails with NoConnectionException when offline, and lets timeout or
        /// server errors reach the caller.
        /// </summary>
        public static async Task<DateTime> GetServerDateTime(this ICommonApi service)
        {
            try
            {
                Helpers.ConnectionHelper.ThrowIfNoConnection();

                // Each attempt gets seven seconds, and Retry(2) allows at most two subscriptions
                // in total, so the worst case is about fourteen seconds.
                var dateTimeResponse = await service
                    .GetCurrentDateTime() 
                    .Timeout(TimeSpan.FromSeconds(7))
                    .Retry(2);
                return dateTimeResponse.CurrentDateTime;
            }
            catch (Exception exception)
            {
                //Punt
                throw;
            }
        }

        /// <summary>
        /// Safe and graceful method to retrieve server time.
        /// In case of any failure, DateTime.Now value will be returned to the caller.
        /// Note that this DateTime should be used only for purposes such as contents update timing checks.
        /// </summary>
        /// <param name="service"></param>
        /// <returns></returns>
        public static async Task<DateTime> GetServierPreferedDateTime(this ICommonApi service)
        {
            // Makes no connectivity check and sets no timeout, so a stalled request waits on the
            // HttpClient's own timeout before falling back.
            try
            {
                var dateTimeResponse = await service.GetCurrentDateTime();
                return dateTimeResponse.CurrentDateTime;
            }
            catch (Exception exception)
            {
                // The fallback is local time, which can differ from the server clock by any skew
                // or time-zone offset.
                return DateTime.Now;
            }            
        }
    }
}
