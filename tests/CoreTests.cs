/*
 * Tests the shared view models, services and converters without a device: each test builds a
 * TestApp, which registers the app's services in Mvx, and then loads view models from it.
 * Navigation is read from app.Dispatcher, dialogs are answered in advance through app.Dialogs, and
 * server-side effects are checked in TestServer.Store. Work that finishes asynchronously is
 * awaited with Eventually.True.
 */
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Akavache;
using InAppBilling.Core.Abstracts;
using MvvmCross.Core.ViewModels;
using MvvmCross.Platform;
using MvvmCross.Plugins.Messenger;
using Peltetix.Plugins.Dialogs.Core.Enums;
using Syberex.Core.Converters;
using Syberex.Core.Messages;
using Syberex.Core.PModels;
using Syberex.Core.Torrorex;
using Syberex.Core.ViewModels;
using Syberex.DataAccess;
using Syberex.DataAccess.Models;
using Xunit;

namespace Zakeran.Tests
{
    public class CoreTests
    {
        /// <summary>
        /// Because this class lists IAppSpecificValues again, the interface is re-implemented here.
        /// Calls through the interface reach this GetLockedIds, which returns 103, rather than the
        /// base class's. Each instance gets its own temporary folder.
        /// </summary>
        private class LockingValues : TestZakeranValues, Syberex.Common.IAppSpecificValues
        {
            public LockingValues() : base(System.IO.Path.Combine(System.IO.Path.GetTempPath(), "zakeran-tests", Guid.NewGuid().ToString("N")))
            {
            }

            public new System.Collections.Generic.IEnumerable<int> GetLockedIds() => new[] { 103 };
        }

        [Fact]
        public async Task AppStartOpensTheMadahanInPriorityOrderAndTheSearchTermFiltersThem()
        {
            var app = new TestApp();
            Mvx.Resolve<IMvxAppStart>().Start();
            // Starting the app must show the performers list first.
            Assert.Equal(typeof(MadahanViewModel), app.Dispatcher.LastShown);

            var madahan = app.Load<MadahanViewModel>();
            await madahan.InitializationTask;
            // Performers come in order 101 to 104 and none are locked. Search term "دو" keeps only
            // 102, and an empty term restores all four.
            Assert.Equal(new[] { 101, 102, 103, 104 }, madahan.Madahan.Select(m => m.Id));
            Assert.All(madahan.Madahan, m => Assert.False(m.Locked));
            madahan.SearchTerm = "دو";
            Assert.Equal(new[] { 102 }, madahan.Madahan.Select(m => m.Id));
            madahan.SearchTerm = string.Empty;
            Assert.Equal(4, madahan.Madahan.Count);
        }

        [Fact]
        public async Task AMadahanListThatCannotBeReadEndsEmptyAndNotBusy()
        {
            var app = new TestApp();
            var folder = ((TestDatabases)Mvx.Resolve<MvvmCross.Plugins.Sqlite.IMvxSqliteConnectionFactory>()).Folder;
            // A directory with the user database's file name stands where the file should be, so
            // the list cannot be read from it.
            System.IO.Directory.CreateDirectory(System.IO.Path.Combine(folder, "syberex_UsrDb.sqlite"));
            // Clears the static value left by earlier tests in this process.
            Syberex.Core.AppContext.Parents = null;
            var madahan = app.Load<MadahanViewModel>();
            // The delay bounds the wait: initialization must finish within ten seconds rather than
            // hang, and it must end not busy with an empty list that searching keeps empty.
            Assert.Same(madahan.InitializationTask, await Task.WhenAny(madahan.InitializationTask, Task.Delay(10000)));
            Assert.False(madahan.IsBusy);
            Assert.Empty(madahan.Madahan);
            madahan.SearchTerm = "دو";
            Assert.Empty(madahan.Madahan);
        }

        [Fact]
        public async Task ALockedMadahLeadsToBillingUntilAPurchaseUnlocksIt()
        {
            var app = new TestApp(new LockingValues());
            var madahan = app.Load<MadahanViewModel>();
            await madahan.InitializationTask;
            var locked = madahan.Madahan.Single(m => m.Id == 103);
            Assert.True(locked.Locked);
            // A locked performer carries this colour value, and it becomes the one passed after
            // unlocking.
            Assert.Equal("727272", locked.ExtractedColor);

            // The answer is queued before the command, so the locked-item dialog is accepted at
            // once. The accepted dialog must lead to billing.
            app.Dialogs.Answer(DialogActions.Positive);
            madahan.ShowMadahCommand.Execute(locked);
            await Eventually.True(() => app.Dispatcher.LastShown == typeof(BillingViewModel));

            // Buying the product must set the purchased flag and unlock the item, so the same
            // command now opens the performer screen with its id and colour.
            TestStore.Instance.Buy("zakeran_premium");
            Assert.True(madahan.IsAppPruchased);
            Assert.False(locked.Locked);
            madahan.ShowMadahCommand.Execute(locked);
            var request = app.Dispatcher.Requests.Last();
            Assert.Equal(typeof(MadahViewModel), request.ViewModelType);
            Assert.Equal("103", request.ParameterValues["MadahId"]);
            Assert.Equal("#4a9b5e", request.ParameterValues["ExtractedColor"]);
        }

        [Fact]
        public async Task ScoringAsksForActivationWhichValidatesTheMobileNumberBeforeScoring()
        {
            var app = new TestApp();
            var score = app.Load<ScoreViewModel>();
            // Adding a score before activation must open the activation screen.
            score.AddScoreCommand.Execute();
            await Eventually.True(() => app.Dispatcher.LastShown == typeof(ActivationViewModel));

            var activation = app.Load<ActivationViewModel>();
            activation.LoginRequest.UserName = "user1";
            activation.LoginRequest.Password = "pass1";
            // While the server address points at a closed port, activation must fail with a
            // connection error dialog. The command must then be able to run again.
            using (TestServer.Redirect(ClosedAddress()))
            {
                app.Dialogs.Answer(DialogActions.Positive, "09123334444");
                activation.ActivateCommand.Execute();
                await Eventually.True(() => app.Dialogs.Shown.Any(s => s.Contains("Connection Error")));
            }
            Assert.True(activation.ActivateCommand.CanExecute());

            // The number is given with surrounding spaces and must be stored trimmed. The code is
            // a Func so that it is read from the last SMS only when its prompt appears, after the
            // server has sent it.
            app.Dialogs.Answer(DialogActions.Positive, " 09123334444 ")
                .Answer(DialogActions.Positive, () => TestServer.Store.SentSms.Last().Item2.Split(' ').Last());
            activation.ActivateCommand.Execute();
            // Success is seen as a close hint for the activation view model.
            await Eventually.True(() => app.Dispatcher.Hints.OfType<MvxClosePresentationHint>().Any(h => h.ViewModelToClose == activation));
            Assert.Equal("09123334444", TestServer.Store.Accounts.Single(a => a.UserName == "user1").MobileNumber);

            var before = TestServer.Store.Accounts.Single(a => a.UserName == "user1").Score;
            score.AddScoreCommand.Execute();
            await Eventually.True(() => score.Score > 0);
            // The final result waits on the animation-ended message, which stands in here for the
            // view. Afterwards scoring is disabled, not busy, and the last dialog shows the new
            // total.
            Mvx.Resolve<IMvxMessenger>().Publish(new TorrorexScoreAnimEndedMessage(this));
            await Eventually.True(() => !score.CanAddScore && !score.IsBusy && app.Dialogs.Shown.Last().Contains((before + score.Score).ToString()));
            Assert.Equal(before + score.Score, TestServer.Store.Accounts.Single(a => a.UserName == "user1").Score);
        }

        /// <summary>An address on this machine where nothing listens.</summary>
        private static string ClosedAddress()
        {
            // Port 0 lets the system choose a free port. Stopping the listener releases it, so
            // connections to the returned address are refused unless something else takes that
            // port.
            var listener = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
            listener.Start();
            var port = ((System.Net.IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return $"http://127.0.0.1:{port}";
        }

        [Fact]
        public async Task TheStoreAnswersUnpaidSoBuyingFailsAndRestoringFindsNothing()
        {
            var app = new TestApp();
            var billing = app.Load<BillingViewModel>();
            // The billing text must mention "7 مورد".
            Assert.Contains("7 مورد", billing.Body);
            billing.BuyAppCommand.Execute();
            await Eventually.True(() => !billing.IsBusy && app.Dialogs.Shown.Any(s => s.StartsWith("خطا")));
            // A failed purchase must not navigate, so no presentation hint is sent.
            Assert.Empty(app.Dispatcher.Hints);
            billing.CheckPrevPurchusesCommand.Execute();
            await Eventually.True(() => app.Dialogs.Shown.Last().Contains("تاکنون برای شما خریداری نشده"));
            // Visiting the billing page must be reported with ActionId 7 and Data "Page:Purchase".
            Assert.Contains(TestServer.Store.Actions, a => (string)a["Data"] == "Page:Purchase" && (int)a["ActionId"] == 7);
        }

        [Fact]
        public async Task TheLicenceAllowsSevenPlaysADayByTheServersDate()
        {
            new TestApp();
            var licence = Mvx.Resolve<ILicenseManager>();
            // A stored count of 7 dated yesterday must not count for today: the trial is not
            // expired, six plays leave it open and the seventh ends it.
            await BlobCache.LocalMachine.InsertObject("TrialUsage_test-device", new { Date = DateTime.Today.AddDays(-1), Count = 7 });
            await licence.EnsureInitialized();
            Assert.False(licence.IsTrialExpired);
            for (var i = 0; i < 6; i++)
                await licence.IncreaseTrialUsageCountAsync();
            Assert.False(licence.IsTrialExpired);
            await licence.IncreaseTrialUsageCountAsync();
            Assert.True(licence.IsTrialExpired);
            Assert.False(licence.IsPurchased());
            // Buying the product turns IsPurchased true.
            TestStore.Instance.Buy("zakeran_premium");
            Assert.True(licence.IsPurchased());
        }

        [Fact]
        public async Task TheDownloadedListShowsCompletedDownloadsNewestFirstAndAddsNewOnes()
        {
            new TestApp();
            var data = Mvx.Resolve<IDataService>();
            await data.InsertOrUpdateDownloadAsync(new Download { Id = 1, Title = "a", Status = DownloadStatus.Completed, Date = DateTime.Today.AddDays(-2) });
            await data.InsertOrUpdateDownloadAsync(new Download { Id = 2, Title = "b", Status = DownloadStatus.Completed, Date = DateTime.Today });
            await data.InsertOrUpdateDownloadAsync(new Download { Id = 3, Title = "c", Status = DownloadStatus.Running, Date = DateTime.Today });
            var list = new MvxViewModelLoader().LoadViewModel(new MvxViewModelRequest(typeof(DownloadedListViewModel), null, null, null), null) as DownloadedListViewModel;
            await list.InitializationTask;
            // Only completed downloads are listed, newest first: 2 (today) before 1 (two days
            // ago). The running item 3 is left out.
            Assert.Equal(new[] { 2, 1 }, list.Downloads.Select(d => d.Id));

            var finished = await data.GetDownloadByIdAsync(3);
            finished.Status = DownloadStatus.Completed;
            await data.InsertOrUpdateDownloadAsync(finished);
            // Once stored as completed, the status message adds item 3 to the open list.
            Mvx.Resolve<IMvxMessenger>().Publish(new DownloadStatusChangedMessage(this, 3, DownloadStatus.Completed, 0, null));
            await Eventually.True(() => list.Downloads.Count == 3);

            // This view model is constructed but not initialized when the message about item 4 is
            // published.
            var early = Mvx.IocConstruct<DownloadedListViewModel>();
            await data.InsertOrUpdateDownloadAsync(new Download { Id = 4, Title = "d", Status = DownloadStatus.Completed, Date = DateTime.Today });
            Mvx.Resolve<IMvxMessenger>().Publish(new DownloadStatusChangedMessage(this, 4, DownloadStatus.Completed, 0, null));
            early.Init();
            await early.InitializationTask;
            // After Init, item 4 must appear exactly once. The extra 300 ms confirms that no
            // duplicate arrives later, leaving four items.
            await Eventually.True(() => early.Downloads.Count(d => d.Id == 4) == 1);
            await Task.Delay(300);
            Assert.Equal(4, early.Downloads.Count);
        }

        [Fact]
        public void ConvertersMapEveryValueTheViewsBind()
        {
            var culture = CultureInfo.InvariantCulture;
            var status = new DownloadStatusToTextValueConverter();
            Assert.Equal("دانلود شده", status.Convert(DownloadStatus.Completed, typeof(string), null, culture));
            Assert.Equal("در حال دانلود", status.Convert(DownloadStatus.Running, typeof(string), null, culture));
            Assert.Equal("نامشخص", status.Convert(DownloadStatus.Indeterminate, typeof(string), null, culture));
            // Loading has no text and throws ArgumentException.
            Assert.Throws<ArgumentException>(() => status.Convert(DownloadStatus.Loading, typeof(string), null, culture));
            var time = new IntToFormattedTimeValueConverter();
            // 125000 ms is 2 min 5 s, giving "02:05". 3725000 ms is 1 h 2 min 5 s, and the hour is
            // shown only when present.
            Assert.Equal("02:05", time.Convert(125000, typeof(string), null, culture));
            Assert.Equal("01:02:05", time.Convert(3725000, typeof(string), null, culture));
            Assert.Equal("%42", new PercentageToPresentableValueConverter().Convert(42, typeof(string), null, culture));
            Assert.Equal(false, new BooleanToReverseValueConverter().Convert(true, typeof(bool), null, culture));
            Assert.Equal(false, new NullToBooleanValueConverter().Convert(null, typeof(bool), null, culture));
            Assert.Equal(true, new AudioTrackStateToBusyValueConverter().Convert(AudioTrackState.Loading, typeof(bool), null, culture));
            Assert.Equal(true, new TrackStatusToBooleanValueConverter().Convert(AudioTrackState.Playing, typeof(bool), null, culture));
        }
    }
}
