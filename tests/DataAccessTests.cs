/*
 * Tests the SQLite data service, the page cache, the REST data service and the account service.
 * They run against the catalogue copied into a per-test folder and against the server started once
 * for the run. xUnit builds a new instance of the class for each test, and its field initializers
 * call TestData.Reset. So every test gets a fresh container, blob caches, messenger, database
 * folder and scripted dialogs before the data service is built. Each test writes, reads or removes
 * through the service and checks what the next read returns.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using MvvmCross.Platform;
using MvvmCross.Plugins.Messenger;
using Peltetix.Plugins.Dialogs.Core.Enums;
using Syberex.DataAccess;
using Syberex.DataAccess.Api;
using Syberex.DataAccess.Messages;
using Syberex.DataAccess.Models;
using Syberex.DataAccess.Network;
using Torrorex.Shared.Api.Services;
using Xunit;

namespace Zakeran.Tests
{
    public class DataAccessTests
    {
        /// <summary>
        /// This initializer must come before _data's: field initializers run in declaration order,
        /// and TestDataService resolves the IPeltetixAppGlobals that Reset has just registered.
        /// </summary>
        private readonly ScriptedDialogs _dialogs = TestData.Reset();
        private readonly TestDataService _data = new TestDataService(Mvx.Resolve<Peltetix.Cross.Shared.Contracts.IPeltetixAppGlobals>());

        [Fact]
        public async Task MadahanComeFromTheShippedCatalogue()
        {
            var madahan = await _data.GetMadahanAsync();
            // The shipped catalogue holds exactly these four ids. OrderBy makes the check
            // independent of the order in which the service returns them.
            Assert.Equal(new[] { 101, 102, 103, 104 }, madahan.Select(m => m.Id).OrderBy(x => x));
            var madah = await _data.GetMadahAsync(102);
            Assert.Equal("مداح نمونه دو", madah.Name);
            Assert.Equal("3c6eb0", madah.ExtractedColor);
            madah.LastVisitDateTime = new DateTime(2026, 12, 1);
            // Reading the row again after the update shows that the new value reached the database
            // and did not just stay on the object that was returned.
            await _data.UpdateMadahAsync(madah);
            Assert.Equal(new DateTime(2026, 12, 1), (await _data.GetMadahAsync(102)).LastVisitDateTime);
        }

        [Fact]
        public async Task DownloadsAreStoredQueriedByStatusAndRemoved()
        {
            await _data.InsertOrUpdateDownloadAsync(new Download { Id = 1, ReferenceId = 11, Title = "a", Status = DownloadStatus.Running });
            await _data.InsertOrUpdateDownloadAsync(new Download { Id = 2, ReferenceId = 12, Title = "b", Status = DownloadStatus.Completed });
            // This has the same Id 2 as the previous insert, so it updates that row: Id 2 ends
            // Paused, not Completed, which leaves exactly one Running and one Paused download.
            await _data.InsertOrUpdateDownloadAsync(new Download { Id = 2, ReferenceId = 12, Title = "b", Status = DownloadStatus.Paused });
            Assert.Equal(1, (await _data.GetRunningDownloadAsync()).Id);
            Assert.Equal(2, (await _data.GetPausedDownloadAsync()).Id);
            Assert.Equal(2, (await _data.GetDownloadByRefIdAsync(12)).Id);
            Assert.Equal(new[] { 1 }, (await _data.GetAllWithStatusAsync(DownloadStatus.Running)).Select(d => d.Id));
            Assert.True(await _data.RemoveDownlaodAsync(1));
            Assert.Null(await _data.GetDownloadByIdAsync(1));
            // After Id 1 is removed, only the Paused row with Id 2 is left, hence a single item.
            Assert.Single(await _data.GetAllDownloadsAsync());
        }

        [Fact]
        public async Task ViewingHistoryIsKeptPerContentAndCleared()
        {
            await _data.GetMadahanAsync();
            await _data.InsertOrUpdateViewHistoryAsync(new ViewHistory { ContentId = 1001, Title = "a", SeenPosition = 0 });
            // This has the same ContentId as the previous line, so it updates that entry: the
            // count stays at two and the stored position becomes 40000.
            await _data.InsertOrUpdateViewHistoryAsync(new ViewHistory { ContentId = 1001, Title = "a", SeenPosition = 40000 });
            await _data.InsertOrUpdateViewHistoryAsync(new ViewHistory { ContentId = 1002, Title = "b" });
            Assert.Equal(2, (await _data.GetAllViewingHistoryItems()).Count());
            Assert.Equal(40000, (await _data.GetViewingHistoryById(1001)).SeenPosition);
            await _data.RemoveViewingHistoryItems(new[] { 1001 });
            Assert.Equal(new[] { 1002 }, (await _data.GetAllViewingHistoryItems()).Select(v => v.ContentId));
            await _data.RemoveAllViewingHistoryItemsAsync();
            Assert.Empty(await _data.GetAllViewingHistoryItems());
            // A lookup by id for an entry that was cleared is expected to throw, not to return
            // null as GetDownloadByIdAsync does.
            await Assert.ThrowsAnyAsync<Exception>(() => _data.GetViewingHistoryById(1002));
        }

        [Fact]
        public async Task FavouritesAreAddedFoundAndRemovedWithAMessageEachTime()
        {
            var messages = new List<EntitiyChangedMessage<Favorite>>();
            // The returned token must stay reachable for the subscription to keep delivering, and
            // GC.KeepAlive at the end of the test holds it until then.
            var token = Mvx.Resolve<IMvxMessenger>().Subscribe<EntitiyChangedMessage<Favorite>>(messages.Add);
            await _data.InsertToFavoritesAsync(new Favorite { ContentId = 1001, InsertionDate = DateTime.Now });
            var favorite = await _data.GetFavorite(1001);
            Assert.NotNull(favorite);
            await _data.RemoveFromFavoritesAsync(favorite);
            Assert.Null(await _data.GetFavorite(1001));
            // Exactly one message is expected per change, in the order of the calls, and each
            // carries the favourite's ContentId.
            Assert.Equal(new[] { DbActions.Insert, DbActions.Remove }, messages.Select(m => m.Action));
            Assert.All(messages, m => Assert.Equal(1001, m.Entity.ContentId));
            GC.KeepAlive(token);
        }

        [Fact]
        public async Task CachedPagesAreKeptPerSubjectAndAResetClearsEveryPageCached()
        {
            // CachePageAsync is called without being awaited. The helper therefore polls every 20
            // ms, at most 50 times (about one second), until the stored title reads back. It then
            // waits another 100 ms before the next write.
            async Task Cache(int page, int subject, string title)
            {
                CacheHelper.CachePageAsync(5, page, new[] { new Torrorex.DataAccess.Models.MediaContent { Id = page, Title = title } }, subject);
                for (var i = 0; i < 50 && (await CacheHelper.GetCachedPageAsync(5, page, subject)).FirstOrDefault()?.Title != title; i++)
                    await Task.Delay(20);
                await Task.Delay(100);
            }

            await Cache(3, 0, "page 3");
            await Cache(1, 0, "page 1");
            // This uses the same page number as the previous call but subject 2, so it is kept as
            // a separate entry and leaves subject 0's page 1 as it was.
            await Cache(1, 2, "subject 2, page 1");
            Assert.Equal("page 1", (await CacheHelper.GetCachedPageAsync(5, 1, 0)).Single().Title);
            Assert.Equal("subject 2, page 1", (await CacheHelper.GetCachedPageAsync(5, 1, 2)).Single().Title);

            // The reset takes only the madah id, yet every page of subject 0 is expected to be
            // gone afterwards.
            await CacheHelper.ResetMadahCacheAsync(5);
            Assert.Empty(await CacheHelper.GetCachedPageAsync(5, 1, 0));
            Assert.Empty(await CacheHelper.GetCachedPageAsync(5, 3, 0));
        }

        [Fact]
        public async Task RestDataServiceReturnsTheServersPagesCountsSubjectsAndSearch()
        {
            // Reset has already started the server, so this service reaches it.
            var rest = new RestDataService();
            var page1 = await rest.FetchMediaContents(101, 40, 1, 0, CancellationToken.None);
            // Madah 101 has 45 contents, so page 1 at 40 per page is full. Narrowed to subject 2,
            // the page holds 11.
            Assert.Equal(40, page1.Count);
            Assert.Equal(1045, page1.First().Id);
            Assert.Equal(11, (await rest.FetchMediaContents(101, 40, 1, 2, CancellationToken.None)).Count);
            Assert.Equal(45, await rest.GetMediaContentsCountAsync(101, 0, CancellationToken.None));
            Assert.Equal(new[] { "محرم", "فاطمیه", "میلاد", "رمضان" }, (await rest.GetSubjectsAsync(101, CancellationToken.None)).Select(s => s.Title));
            // Skip(2) leaves a single title, so madah 104 is expected to have exactly three
            // subjects, and the third is the one checked.
            Assert.Equal(new[] { "میلاد" }, (await rest.GetSubjectsAsync(104, CancellationToken.None)).Select(s => s.Title).Skip(2));

            // The arguments after the query are positional. The test expects three matches, a
            // continuation flag, and the request token echoed back unchanged.
            var found = await rest.SearchInContentsAsync("شب اول", 2859, 0, 0, 3, 1, "token-1", CancellationToken.None);
            Assert.Equal(3, found.Result.Count);
            Assert.True(found.HasContinuation);
            Assert.Equal("token-1", found.RequestToken);
            Assert.All(found.Result, c => Assert.Contains("شب اول", c.Title));
            // Subtracting 2 means the assertion expects a count of 5 new contents for madah 103.
            Assert.Equal(3, await rest.GetNewContentsCount(103, DateTime.Now.AddYears(-20)) - 2);
        }

        [Fact]
        public async Task AccountLoginValidationAndScoreFollowTheServer()
        {
            var accounts = new TorrorexAccountService(new SharedRestService("http://api.media-service.example"));
            // LoginAsync returns a tuple that is read without awaiting; its first item tells
            // whether the login succeeded.
            Assert.False(accounts.LoginAsync("user1", "wrong").Item1);
            Assert.False(await accounts.IsActivated());

            // Each Answer queues one response for the next dialog the service shows. A code of
            // 0000 is expected to be rejected with the validation message.
            _dialogs.Answer(DialogActions.Positive, "0000");
            var wrongCode = await accounts.ValidateAsync("user1", "pass1", "09120000001");
            Assert.False(wrongCode.IsValid);
            Assert.Equal("کد وارد شده صحیح نمی باشد.", wrongCode.ValidationError);

            // The input here is a function, so it runs only when the prompt shows, after the
            // server has recorded the SMS. The last word of that SMS text is the code.
            _dialogs.Answer(DialogActions.Positive, () => TestServer.Store.SentSms.Last().Item2.Split(' ').Last());
            Assert.True((await accounts.ValidateAsync("user1", "pass1", "09120000002")).IsValid);

            // A blank input is expected to count as cancelling, not as a wrong code.
            _dialogs.Answer(DialogActions.Positive, " ");
            Assert.True((await accounts.ValidateAsync("user1", "pass1", "09120000003")).IsCanceled);

            Assert.True(accounts.LoginAsync("user1", "pass1").Item1);
            Assert.True(await accounts.IsActivated());
            // Once 5 points are registered the check turns false. After EraseLoginInfo it is true
            // again, even though the account is no longer activated.
            Assert.True(await accounts.CanAddScoreAsync());
            var before = TestServer.Store.Accounts.Single(a => a.UserName == "user1").Score;
            Assert.Equal(before + 5, await accounts.RegisterScoreAsync(5));
            Assert.False(await accounts.CanAddScoreAsync());
            await accounts.EraseLoginInfo();
            Assert.False(await accounts.IsActivated());
            Assert.True(await accounts.CanAddScoreAsync());
        }
    }
}
