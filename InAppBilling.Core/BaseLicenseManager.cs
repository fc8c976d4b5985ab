/*
 * Tells the app whether it has been bought, or whether it may still play today. IsPurchased counts
 * any purchase held by the billing service, which it resolves from MvvmCross. Trial use is a
 * record of a date and a count, kept in Akavache's local cache under a key that includes the
 * device id. EnsureInitialized syncs with the server clock and loads that record, so it should run
 * before IsTrialExpired is read. IncreaseTrialUsageCountAsync syncs again, counts one more play
 * and saves the record.
 */
using System;
using System.Linq;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Akavache;
using InAppBilling.Core.Abstracts;
using MvvmCross.Platform;
using Torrorex.Shared.Api.Services.Contracts;

namespace InAppBilling.Core
{
    /// <summary>
    /// Licence from the store's purchases; without one, the app may play its allowance each day. Days
    /// are counted by the server's clock, and the count is kept on the device per device id.
    /// </summary>
    public class BaseLicenseManager : ILicenseManager
    {
        private class TrialUsage
        {
            public DateTime Date { get; set; }
            public int Count { get; set; }
        }

        private readonly ICommonRestService _commonRestService;
        private readonly ITorrorexReportingRestService _reportingRestService;
        private readonly string _deviceId;
        private readonly int _allowedDailyTrialUsageCount;
        private TrialUsage _usage = new TrialUsage();
        private DateTime _serverNowAtSync = DateTime.Now;
        private DateTime _localNowAtSync = DateTime.Now;

        public BaseLicenseManager(ICommonRestService commonRestService, ITorrorexReportingRestService reportingRestService,
            string deviceId, int allowedDailyTrialUsageCount)
        {
            _commonRestService = commonRestService;
            _reportingRestService = reportingRestService;
            _deviceId = deviceId;
            _allowedDailyTrialUsageCount = allowedDailyTrialUsageCount;
        }

        private string UsageKey => "TrialUsage_" + _deviceId;

        /// <summary>
        /// Server time at the last sync, moved on by the local time that has passed since. Changing
        /// the device clock therefore does not change the day. For example, after a sync at server
        /// time 23:50, Today is the next day twenty local minutes later.
        /// </summary>
        private DateTime Today => (_serverNowAtSync + (DateTime.Now - _localNowAtSync)).Date;

        public bool IsPurchased() => Mvx.Resolve<IBillingService>().Purchases.Any();

        /// <summary>
        /// A record from an earlier day counts as no plays today. Before EnsureInitialized loads a
        /// record, its date is DateTime's default, so this stays false.
        /// </summary>
        public bool IsTrialExpired => _usage.Date == Today && _usage.Count >= _allowedDailyTrialUsageCount;

        public async Task EnsureInitialized()
        {
            await SyncServerDateAsync();
            try
            {
                // On a device with nothing stored yet, GetObject throws KeyNotFoundException,
                // which is handled below as zero plays.
                _usage = await BlobCache.LocalMachine.GetObject<TrialUsage>(UsageKey);
            }
            catch (System.Collections.Generic.KeyNotFoundException)
            {
                _usage = new TrialUsage();
            }
        }

        public async Task IncreaseTrialUsageCountAsync()
        {
            await SyncServerDateAsync();
            // A play on the same day adds one, and a new day starts over: a record from today with
            // 2 becomes 3, and a record from yesterday with 5 becomes 1.
            _usage = new TrialUsage { Date = Today, Count = _usage.Date == Today ? _usage.Count + 1 : 1 };
            await BlobCache.LocalMachine.InsertObject(UsageKey, _usage);
        }

        private async Task SyncServerDateAsync()
        {
            var serverNow = await _commonRestService.GetServerPreferedDateTime();
            // The local time is taken after the server replies. If the call throws, the earlier
            // sync stays in use and the exception reaches the caller.
            _localNowAtSync = DateTime.Now;
            _serverNowAtSync = serverNow;
        }
    }
}
