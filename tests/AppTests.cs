/*
 * End-to-end tests drive one running app through Launcher's text commands (tap, type, search,
 * scroll, hold, back, home) and read each screen back as text. RunningApp starts the app once for
 * the whole class, so each test carries on from the state the previous test left, and ByName makes
 * their name order the run order. Do, Until and Screen poll snapshots and record them in _seen;
 * Home brings the app back to its main screen, and Menu, Play, Items and Position build on these.
 * Some tests also reach into the app's container, ActivityThread or TestServer.Store to seed data
 * or check what the server received.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using MvvmCross.Platform;
using Peltetix.Droid.Persian.Controls.Preferences;
using Peltetix.Plugins.Dialogs.Core.Configs;
using Peltetix.Plugins.Dialogs.Core.Contracts;
using Peltetix.Plugins.Dialogs.Core.Enums;
using Xunit;
using Xunit.Abstractions;
using Xunit.Sdk;
using Zakeran.Host;

[assembly: TestCollectionOrderer("Zakeran.Tests.AppLast", "Zakeran.Tests")]

namespace Zakeran.Tests
{
    /// <summary>
    /// The app started once, as the host starts it, on a fresh device against the stand-in server;
    /// the tests then work it as a person does, in the order of their names.
    /// </summary>
    public sealed class RunningApp
    {
        public RunningApp()
        {
            // Reading a static member makes TestServer's static initialization run here, before
            // the app starts and begins calling it.
            _ = TestServer.Address;
            // A new folder name for each run gives the app an empty data directory.
            Environment.SetEnvironmentVariable("ANDROID_DATA", Path.Combine(Path.GetTempPath(), "zakeran-tests", Guid.NewGuid().ToString("N")));
            // Both caches are reset before Start, so no value assigned earlier in this process is
            // carried into the launched app.
            Akavache.BlobCache.LocalMachine = null;
            Akavache.BlobCache.Secure = null;
            Launcher.Start();
            FirstScreen = Launcher.Screen();
        }

        /// <summary>
        /// Property initializers run before the constructor body, so Launcher already exists when
        /// the constructor calls Start.
        /// </summary>
        public Launcher Launcher { get; } = new Launcher();
        public string FirstScreen { get; }
    }

    /// <summary>
    /// Orders a class's tests by ordinal comparison of their method names. The two-digit numbers
    /// keep A09 before A10, and A99 sorts after all the others.
    /// </summary>
    public class ByName : ITestCaseOrderer
    {
        public System.Collections.Generic.IEnumerable<T> OrderTestCases<T>(System.Collections.Generic.IEnumerable<T> testCases) where T : ITestCase
            => testCases.OrderBy(t => t.TestMethod.Method.Name, StringComparer.Ordinal);
    }

    /// <summary>The app's tests come last: once it runs, its services stay registered where the app's static helpers hold them.</summary>
    public class AppLast : ITestCollectionOrderer
    {
        /// <summary>
        /// OrderBy on a bool puts false before true, so collections whose name ends in AppTests run
        /// after every other collection. Because OrderBy is stable, the other collections keep
        /// their relative order.
        /// </summary>
        public System.Collections.Generic.IEnumerable<ITestCollection> OrderTestCollections(System.Collections.Generic.IEnumerable<ITestCollection> testCollections)
            => testCollections.OrderBy(c => c.DisplayName.EndsWith(nameof(AppTests)));
    }

    /// <summary>
    /// xUnit builds the RunningApp fixture once, before this class's first test, and passes the
    /// same instance to each test's constructor. The ordering attribute therefore decides which
    /// state each test inherits.
    /// </summary>
    [TestCaseOrderer("Zakeran.Tests.ByName", "Zakeran.Tests")]
    public class AppTests : IClassFixture<RunningApp>
    {
        /// <summary>
        /// The first performer in the list. It appears both in list rows and as the player's
        /// subtitle.
        /// </summary>
        private const string Performer1 = "مداح نمونه یک";
        private readonly RunningApp _app;
        /// <summary>Every screen this test has seen, so toasts shown while it waited for something else still count.</summary>
        private readonly StringBuilder _seen = new StringBuilder();

        public AppTests(RunningApp app)
        {
            _app = app;
        }

        /// <summary>Carries out the input and returns what the screen showed until it showed the expected text (or one of "a||b").</summary>
        private string Do(string line, string expected = null, int seconds = 20)
        {
            // The first snapshot is the screen the command itself returns. With no command, it is
            // the current screen.
            var seen = new StringBuilder(line != null ? _app.Launcher.Do(line) : _app.Launcher.Screen());
            var watch = Stopwatch.StartNew();
            // Waiting continues until any "||" alternative appears in this call's snapshots. An
            // alternative that starts with "toast:" may also match text recorded in _seen by
            // earlier calls in the same test, because a toast can come and go during another wait.
            // A null expected means no waiting at all.
            while (expected != null && !expected.Split("||").Any(e => seen.ToString().Contains(e) || e.StartsWith("toast:") && _seen.ToString().Contains(e)))
            {
                // The failure message carries every snapshot taken so far, which shows what the
                // app did instead.
                if (watch.Elapsed.TotalSeconds > seconds)
                    throw new XunitException($"after \"{line}\" the screen never showed \"{expected}\":\n{seen}");
                Thread.Sleep(200);
                // Snapshots are appended rather than replaced, so callers search the whole history
                // since the command. Items therefore looks for the last list header.
                seen.Append(_app.Launcher.Screen());
            }
            // Only reached on success, because a timeout throws before this line.
            _seen.Append(seen);
            return seen.ToString();
        }

        private string Screen()
        {
            var screen = _app.Launcher.Screen();
            _seen.Append(screen);
            return screen;
        }

        /// <summary>Watches the screen until it shows the expected text (or one of "a||b").</summary>
        private string Until(string expected, int seconds = 20) => Do(null, expected, seconds);

        /// <summary>Answers what is left open and goes back to the madahan screen, starting the app again if it closed.</summary>
        private void Home()
        {
            // Each pass handles one state: it restarts a closed app, answers a dialog (preferring
            // the negative button) or goes back. After twelve passes it returns silently even if
            // MainActivity never came up.
            for (var i = 0; i < 12; i++)
            {
                var screen = Screen();
                if (screen.StartsWith("(the app is closed)"))
                    _app.Launcher.Start();
                else if (screen.Contains("== dialog"))
                    _app.Launcher.Do(screen.Contains("[btn_negative]") ? "tap btn_negative" : "tap btn_nuteral");
                else if (!screen.StartsWith("== MainActivity"))
                    _app.Launcher.Do("back");
                else
                    return;
            }
        }

        /// <summary>
        /// Starts from the main screen, opens the drawer with "home", then taps the entry at that
        /// index. With a null expected value, the screen right after the tap is returned without
        /// waiting.
        /// </summary>
        private string Menu(int entry, string expected)
        {
            Home();
            Do("home", "[drawerView]");
            return Do($"tap flContent/recyclerView {entry}", expected);
        }

        private static int Items(string screen, string list = "recyclerView")
        {
            // Screens are text with a "[name]" header line followed by one line per row, each row
            // starting with "#".
            var lines = screen.Split('\n');
            // Taking the last header counts the newest snapshot in accumulated output. If no
            // header is found, the index is -1 and counting starts at the first line.
            var start = Array.FindLastIndex(lines, l => l.Trim() == $"[{list}]");
            // Counting stops at the first line that is not a row, so any text after the list is
            // ignored.
            return lines.Skip(start + 1).TakeWhile(l => l.TrimStart().StartsWith("#")).Count();
        }

        private string Play(int item)
        {
            // The player view is open once its play button is shown.
            var screen = Do($"tap recyclerView {item}", "[apv_play_btn]");
            // When this text appears alongside the player, a dialog is open and is dismissed with
            // its negative button before playback is awaited.
            if (screen.Contains("ادامه پخش"))
                Do("tap btn_negative");
            // Returns only the snapshots taken while waiting for the pause icon, which marks
            // playback as running.
            return Until("<pull_2_pause>");
        }

        [Fact]
        public void A01_Start_ShowsTheCataloguesPerformersAndOffersTheUpdate()
        {
            // FirstScreen was taken right after the fixture's launch, before any test acted.
            Assert.StartsWith("== MainActivity: ذاکران", _app.FirstScreen);
            // The performers and the update offer can load after the first screen, so both are
            // awaited. All the snapshots are joined before the checks.
            var screen = _app.FirstScreen + Until("[madah_name] مداح نمونه چهار") + Until("به نسخه 2.1");
            foreach (var name in new[] { Performer1, "مداح نمونه دو", "مداح نمونه سه", "مداح نمونه چهار" })
                Assert.Contains($"[madah_name] {name}", screen);
            Assert.Contains("از نسخه 2.0 به نسخه 2.1", screen);

            // Declines the update offer so that later tests start with no dialog open.
            Assert.DoesNotContain("== dialog", Do("tap btn_negative"));
        }

        [Fact]
        public void A02_MadahanList_SearchesByNameAndOpensAMadah()
        {
            Home();
            // The first performer's row with its count of 45 shows that the list has loaded.
            Until($"[madah_name] {Performer1} | [madah_new_count] 45");
            var found = Do("search دو");
            Assert.Contains("مداح نمونه دو", found);
            Assert.Equal(1, Items(found));
            // An empty search term brings back all four performers.
            Assert.Equal(4, Items(Do("search")));

            Assert.Contains($"== MadahActivity: {Performer1}", Do("tap recyclerView 0", "[content_title]"));
        }

        [Fact]
        public void A03_MadahScreen_LoadsMoreFiltersBySubjectAndMarksFavourites()
        {
            Home();
            var first = Do("tap recyclerView 0", "[content_title]");
            // The first page holds 40 items. Scrolling loads the remaining five, and "#40 " is the
            // first row of the new page.
            Assert.Equal(40, Items(first));
            Assert.Equal(45, Items(Do("scroll recyclerView", "#40 ")));
            Do("tap btn_refresh");
            // The refresh may finish after the tap returns, so the count is polled until it drops
            // back to the first page of 40.
            Assert.True(Soon(() => Items(Screen()) == 40), "the refresh did not load the first page again");

            var filtered = Do("tap subjects 2", "[content_title]");
            // Only lines after the list header count, so other views that also show a content
            // title are left out.
            var titles = filtered.Split('\n').SkipWhile(l => l.Trim() != "[recyclerView]").Where(l => l.Contains("[content_title]")).ToList();
            Assert.NotEmpty(titles);
            Assert.All(titles, t => Assert.Contains("فاطمیه", t));
            // Choosing subject 0 restores the full page, awaited by row index 39.
            Do("tap subjects 0", "#39 ");

            Play(0);
            // The favourite button is expected to show as selected after one tap.
            Assert.Contains("[apv_fav_btn] (علاقه مندی) (selected)", Do("tap apv_fav_btn", "(selected)"));
            Do("tap apv_close_btn");
        }

        [Fact]
        public void A04_ContentSearch_RefusesAnEmptyOrShortTermAndListsWhatMatches()
        {
            Home();
            Do("tap fab_search", "[et_search]");
            // An empty term is tapped first, and it must leave the list with no rows.
            Do("tap btn_search");
            Assert.Equal(0, Items(Screen()));
            // A two-letter term must be refused with a toast, while the longer term after it must
            // list matching rows.
            Do("type et_search شب");
            Assert.Contains("toast: لطفا حداقل سه حرف را جهت جستجو وارد نمائید.", Do("tap btn_search", "toast:"));

            Do("type et_search مناجات");
            var found = Do("tap btn_search", "[content_title]");
            // Distinct removes the repeats that come from joining several snapshots of the same
            // list.
            var titles = found.Split('\n').Where(l => l.Contains("[content_title]")).Distinct().ToList();
            Assert.All(titles, t => Assert.Contains("مناجات", t));
        }

        [Fact]
        public void A05_Player_PlaysPausesSeeksAndCloses()
        {
            Home();
            Do("tap recyclerView 0", "[content_title]");
            // Item 1 of the first performer is expected to carry the title checked below.
            var playing = Play(1);
            Assert.Contains("[apv_title_txt] شب چهارم رمضان 44", playing);
            Assert.Contains($"[apv_sub_title_txt] {Performer1}", playing);

            // The button alternates between the two icons, each awaited in turn.
            Assert.Contains("<speaker_1_play>", Do("tap apv_play_btn", "<speaker_1_play>"));
            Assert.Contains("<pull_2_pause>", Do("tap apv_play_btn", "<pull_2_pause>"));
            var before = Position();
            Do("tap apv_fast_forward_btn");
            // The position must pass the earlier one by more than 10 000 ms, and playback that
            // goes on during the wait also counts toward it. Rewind must then come back more than
            // 5 000 ms below the position read after forwarding.
            Assert.True(PositionSoon(p => p > before + 10000), $"forward did not go on from {before}");
            var after = Position();
            Do("tap apv_rewind_btn");
            Assert.True(PositionSoon(p => p < after - 5000), $"rewind did not go back from {after}");

            // Closing removes the player view from the screen.
            Assert.DoesNotContain("[player]", Do("tap apv_close_btn"));
        }

        /// <summary>
        /// Re-reads the position on every try, so the condition sees the player's current value.
        /// </summary>
        private bool PositionSoon(Func<int, bool> condition) => Soon(() => condition(Position()));

        private static bool Soon(Func<bool> condition)
        {
            // The sleep is in the increment clause, so there are 30 checks, each followed on
            // failure by a 100 ms sleep: about three seconds in all.
            for (var i = 0; i < 30; i++, Thread.Sleep(100))
                if (condition())
                    return true;
            return false;
        }

        /// <summary>The player's position in milliseconds, once it shows one (not busy).</summary>
        private int Position()
        {
            // Up to 100 tries at 100 ms apart, about ten seconds, for a progress line to appear.
            for (var i = 0; i < 100; i++)
            {
                // Lines whose text after "(" does not start with a digit are skipped, since they
                // carry no position.
                var shown = Screen().Split('\n').LastOrDefault(l => l.Contains("[apv_progress] (") && char.IsDigit(l.Split('(')[1][0]));
                if (shown != null)
                    return int.Parse(shown.Split('(', '/')[1]);
                Thread.Sleep(100);
            }
            throw new XunitException("the player showed no position");
        }

        [Fact]
        public void A06_Downloads_QueueShowsProgressAndCancels_DownloadedListPlaysAndRemoves()
        {
            Home();
            Do("tap recyclerView 0", "[content_title]");
            // The casts need the top activity to be an MvvmCross view whose view model is a
            // PlayerOwnerViewModel, or they throw. The call runs on the main thread through
            // RunOnMainSync.
            Instrumentation.RunOnMainSync(() => ((Syberex.Core.ViewModels.PlayerOwnerViewModel)((MvvmCross.Droid.Views.IMvxAndroidView)ActivityThread.TopActivity).ViewModel).DownloadCommand.Execute());
            Play(10);
            Do("tap apv_download_btn");
            Play(11);
            Do("tap apv_download_btn");
            Do("tap apv_close_btn");

            // Menu entry 7 shows the download queue. One item is running and the other waits with
            // 0 percent.
            var queue = Menu(7, "[download_status] در حال دانلود");
            Assert.Contains("[download_title] شب پنجم میلاد 35 | [download_status] در حال دانلود | [download_progress] %", queue);
            Assert.Contains("[download_title] شب چهارم فاطمیه 34 | [download_status] انتظار | [download_progress] %0", queue);
            // The waiting row's line starts with its index, as in "#1 …". The index is cut from
            // the first token and the "#" trimmed off, so the right row is tapped whatever order
            // the queue shows.
            var pending = queue.Split('\n').Last(l => l.Contains("انتظار")).Trim().Split(' ')[0].TrimStart('#');
            Do($"tap recyclerView {pending}", "لغو دانلود");
            Do("tap btn_positive", "toast: دانلود مورد نظر لغو گردید");
            // The completion toast can take longer than the default wait, so this allows 30
            // seconds.
            Until("toast: دانلود فایل «شب پنجم میلاد 35» با موفقیت انجام شد.", 30);

            // Menu entry 6 lists finished downloads. The cancelled item must not be there.
            var downloaded = Menu(6, "[content_title]");
            Assert.Contains("[content_title] شب پنجم میلاد 35", downloaded);
            Assert.DoesNotContain("[content_title] شب چهارم فاطمیه 34", downloaded);
            Assert.Contains("[apv_title_txt] شب پنجم میلاد 35", Play(0));
            Do("tap apv_close_btn");
            // A long press offers to delete the file, and confirming it must empty the list.
            Do("hold recyclerView 0", "حذف فایل دانلود شده");
            Do("tap btn_positive");
            Assert.True(Soon(() => Items(Screen()) == 0), "the removed download stayed in the list");
        }

        [Fact]
        public void A07_ViewingHistory_ListsWhatWasPlayedAndClears()
        {
            Home();
            Do("tap recyclerView 0", "[content_title]");
            // Playing item 4 adds an entry for today to the viewing history.
            Play(4);
            Do("tap apv_close_btn");
            var data = Mvx.Resolve<Syberex.DataAccess.IDataService>();
            // Twenty entries dated yesterday are written straight through the app's data service,
            // with ContentId 1001 to 1020 and a parent of 101. Wait blocks until each one is
            // stored.
            for (var id = 1001; id <= 1020; id++)
                data.InsertOrUpdateViewHistoryAsync(new Syberex.DataAccess.Models.ViewHistory { ContentId = id, ParentId = 101, Title = $"دیروز {id}", DateTime = DateTime.Now.AddDays(-1) }).Wait();

            var history = Menu(2, "[content_title]");
            Assert.Contains("[content_title] شب اول محرم 41", history);
            Do("back");
            // After leaving the history screen, the stored list must be cut to twenty entries, and
            // the entry with ContentId 1041 must be among those kept.
            Assert.True(Soon(() => data.GetAllViewingHistoryItems().Result.Count() == 20), "the history was not cut to twenty");
            Assert.Contains(data.GetAllViewingHistoryItems().Result, v => v.ContentId == 1041);
            history = Menu(2, "[content_title]");
            Do("tap btn_clear", "آیا تاریخچه مشاهدات به طور کامل پاک شود");
            // The negative answer to the clear question must leave the list as it was.
            Assert.Contains("[content_title]", Do("tap btn_negative"));
            Do("tap btn_clear", "[btn_positive]");
            // After the positive answer, the wait is for a control shown as disabled. The list
            // must then become empty.
            Do("tap btn_positive", "(disabled)");
            Assert.True(Soon(() => Items(Screen()) == 0), "the history was not cleared");
        }

        /// <summary>
        /// The code is the last space-separated word of the last SMS the server recorded.
        /// </summary>
        private string SmsCode() => TestServer.Store.SentSms.Last().Item2.Split(' ').Last();

        [Fact]
        public void A08_Activation_RefusesAWrongPasswordAndAWrongCodeAndRegisterOpensThePortal()
        {
            // Menu entry 4 opens the score screen. Its score button leads to activation, which
            // first shows a dialog that is closed with its neutral button.
            Menu(4, "[fab_score]");
            Do("tap fab_score", "== ActivationActivity");
            Until("[btn_nuteral]");
            Do("tap btn_nuteral");
            // Register opens a VIEW intent outside the app, which the screen reports as text.
            Assert.Contains("opened outside the app: android.intent.action.VIEW http://portal.example/user/register/", Do("tap btn_register"));

            Do("type etUserName user1");
            Do("type etPass wrong");
            // Activating asks for a mobile number in a prompt, even with a wrong password. It is
            // the server that then answers with the error checked below.
            Do("tap btnActivate", "[etxt_number]");
            Do("type etxt_number 09120000000");
            Assert.Contains("[txt_content] - Validate MobileNumber - Server Error", Do("tap btn_positive", "Server Error"));
            Do("tap btn_nuteral");
            Do("type etPass pass1");
            Do("tap btnActivate", "[etxt_number]");
            Do("type etxt_number 09120000000");
            Do("tap btn_positive", "فعالسازی");
            // The wrong code is chosen so that it always differs from the one just sent: 1001 if
            // the real code is 1000, 1000 otherwise.
            var wrong = SmsCode() == "1000" ? "1001" : "1000";
            Do($"type etxt_number {wrong}");
            Assert.Contains("کد وارد شده صحیح نمی باشد.", Do("tap btn_positive", "صحیح نمی باشد"));
        }

        [Fact]
        public void A09_Score_IsSentAfterActivationByMobileNumberAndSmsCode()
        {
            Menu(4, "[fab_score]");
            Do("tap fab_score", "== ActivationActivity");
            Until("[btn_nuteral]");
            Do("tap btn_nuteral");
            Do("type etUserName user1");
            Do("type etPass pass1");
            Do("tap btnActivate", "[etxt_number]");
            // This number differs from the one A08 used.
            Do("type etxt_number 09120000001");
            Do("tap btn_positive", "فعالسازی");
            Do($"type etxt_number {SmsCode()}");
            // Once activated, the app goes to the score screen and shows a success toast.
            Assert.Contains("toast: بخش امتیازگیری با موفقیت فعال گردید.", Do("tap btn_positive", "== ScoreActivity"));
            Assert.Equal("09120000001", TestServer.Store.Accounts.Single(a => a.UserName == "user1").MobileNumber);

            var before = TestServer.Store.Accounts.Single(a => a.UserName == "user1").Score;
            var gift = Do("tap fab_score", "شما امتیاز گرفتید");
            var after = TestServer.Store.Accounts.Single(a => a.UserName == "user1").Score;
            // The server's stored score must rise by 1 to 100 points, and the dialog must show
            // exactly that difference.
            Assert.InRange(after - before, 1, 100);
            Assert.Contains($"شما {after - before} امتیاز هدیه دریافت", gift);
        }

        [Fact]
        public void A10_Billing_BuyAndRestoreAnswerUnpaid()
        {
            Menu(8, "== BillingActivity");
            // The store does not sell in this environment, so buying ends in a connection error
            // dialog, and a restore check reports nothing bought.
            Assert.Contains("[txt_content] خطا در برقراری ارتباط", Do("tap purchaseButton", "== dialog"));
            Do("tap btn_nuteral");
            Assert.Contains("محصول جاری تاکنون برای شما خریداری نشده است.", Do("tap checkButton", "== dialog"));
            Do("tap btn_nuteral");
        }

        [Fact]
        public void A11_MainMenu_RateUsOtherAppsAndTelegramGoToTheirApps()
        {
            // Entry 9 shows the path where downloads are stored, under the external storage
            // directory.
            Assert.Contains("[txt_content] " + Path.Combine(Android.OS.Environment.ExternalStorageDirectory.Path, "Android/data/net.selneto.zakeran/files/Download"),
                Menu(9, "مسیر فایل های دانلود شده"));
            // With neither package installed, entries 11 and 12 answer with a "not installed"
            // dialog.
            Assert.Contains("احتمالا برنامه بازار بر روی دستگاه شما نصب نمی باشد.", Menu(11, "== dialog"));
            Assert.Contains("برنامه تلگرام بر روی دستگاه شما نصب نمی باشد.", Menu(12, "== dialog"));

            // Registering both package names as installed makes the same entries launch intents
            // instead of dialogs.
            ActivityThread.InstalledPackages.Add(new Android.Content.PM.PackageInfo { PackageName = "com.farsitel.bazaar" });
            ActivityThread.InstalledPackages.Add(new Android.Content.PM.PackageInfo { PackageName = "org.telegram.messenger" });
            var before = ActivityThread.ExternalIntents.Count;
            Assert.DoesNotContain("== dialog", Menu(11, null));
            Assert.DoesNotContain("== dialog", Menu(13, null));
            Assert.DoesNotContain("== dialog", Menu(17, null));
            // The intents sent after "before" must target these packages in this order, for
            // entries 11, 13 and 17.
            Assert.Equal(new[] { "com.farsitel.bazaar", "com.farsitel.bazaar", "org.telegram.messenger" },
                ActivityThread.ExternalIntents.Skip(before).Select(i => i.Package));
        }

        [Fact]
        public void A12_About_TheAppItsCreatorsAndTheManager()
        {
            // Entry 16 opens the about screen with the version line, and its tabs show the
            // creators and the about text.
            var about = Menu(16, "== AboutActivity");
            Assert.Contains("ذاکران - نسخه 2.0", about);
            Assert.Contains("[creator_title] مدیرعامل", Do("tap tabLayout 0", "[creators]"));
            Assert.Contains("[about_header]", Do("tap tabLayout 1", "[about_content]"));

            // Entry 15 opens the manager screen.
            Assert.Contains("[manager_name]", Menu(15, "== ManagerActivity"));
        }

        [Fact]
        public void A13_Rahnemood_CategoriesAndTheirContents()
        {
            var categories = Menu(0, "[rahnemood_title]");
            // Entry 0 lists 16 categories, and tapping one opens its content screen with that
            // title.
            Assert.Equal(16, Items(categories));
            var content = Do("tap recyclerView 1", "[rahnemood_content_text]");
            Assert.Contains("== RahnemoodContentActivity: ضرورت تأسیس تشکیلاتی برای منصب مداحی", content);
        }

        [Fact]
        public void A14_VersionCheck_OnStartOffersAndDownloadsTheUpdate()
        {
            Home();
            // Going back from the main screen closes the app. The new Start makes the version
            // check run again.
            Do("back", "(the app is closed)");
            _app.Launcher.Start();
            Until("[btn_positive] دانلود و نصب");

            Assert.Contains("در حال دانلود نسخه جدید برنامه", Do("tap btn_positive", "در حال دانلود نسخه جدید برنامه"));
            // Waits until the download dialog shows a progress value.
            Until("[progress] (");
            var update = Path.Combine(Android.OS.Environment.DataRoot, "data", "net.selneto.zakeran", "cache", "net.selneto.zakeran_V14.apk");
            // Waits up to 100 × 200 ms, about 20 seconds, until the file exists and no dialog is
            // open.
            for (var i = 0; i < 100 && (!File.Exists(update) || Screen().Contains("== dialog")); i++)
                Thread.Sleep(200);
            Assert.DoesNotContain("== dialog", Screen());
            // 1572864 bytes is 1.5 × 1048576, and the file must start with the package text
            // checked next.
            Assert.Equal(1572864, new FileInfo(update).Length);
            Assert.StartsWith("package 3 version 2.1", File.ReadAllText(update));
        }

        [Fact]
        public void A15_UsageReports_ReachTheServer()
        {
            // A device with PlatformId 1 must have been registered with the server by now.
            Assert.Contains(TestServer.Store.Devices, d => d.PlatformId == 1);
            Menu(8, "== BillingActivity");
            Do("back");
            // Actions are read while holding the store's lock, so code that locks the same object
            // cannot change it during the enumeration.
            lock (TestServer.Store)
            {
                Assert.Contains(TestServer.Store.Actions, a => (int)a["ActionId"] == 1);
                // The trial play recorded for content 1045 comes from an earlier test, since no
                // play happens in this one.
                Assert.Contains(TestServer.Store.Actions, a => (int)a["ActionId"] == 3 && (string)a["Data"] == "Trial" && (int)a["ContentId"] == 1045);
                Assert.Contains(TestServer.Store.Actions, a => (string)a["Data"] == "Page:Purchase");
            }
        }

        [Fact]
        public async Task A16_Dialogs_MessageConfirmPromptAndProgressOnTheDevice()
        {
            Home();
            var dialogs = Mvx.Resolve<IPeltetixDialogService>();
            // Dialog calls must run on the main thread. The local function starts them there and
            // hands back their task, which is awaited only after the test has answered the dialog.
            T Show<T>(Func<T> show) where T : Task
            {
                T shown = null;
                Instrumentation.RunOnMainSync(() => shown = show());
                return shown;
            }

            var message = Show(() => dialogs.ShowMessageDialog("عنوان", "متن پیام", "تایید"));
            Assert.Contains("[txt_content] متن پیام", Until("متن پیام"));
            Do("tap btn_nuteral");
            await message;

            var yes = Show(() => dialogs.ShowConfirmDialog("تایید", "ادامه؟", new ConfirmConfig { PositiveText = "بله", NegativeText = "خیر" }));
            Until("[btn_positive] بله");
            Do("tap btn_positive");
            Assert.Equal(DialogActions.Positive, (await yes).SelectedAction);
            var no = Show(() => dialogs.ShowConfirmDialog("تایید", "ادامه؟", new ConfirmConfig { PositiveText = "بله", NegativeText = "خیر" }));
            Until("[btn_negative] خیر");
            Do("tap btn_negative");
            Assert.Equal(DialogActions.Negative, (await no).SelectedAction);

            var prompt = Show(() => dialogs.ShowPromptDialog("شماره همراه", new PromptConfig { PositiveText = "تایید", NegativeText = "انصراف", InputType = typeof(int) }));
            Until("[etxt_number]");
            // The prompt was given an int input type, so its only EditText must use the number
            // input class. The view tree is walked on the main thread.
            Instrumentation.RunOnMainSync(() => Assert.Equal(Android.Text.InputTypes.ClassNumber, Shown(ActivityThread.ShownDialogs.Last().ContentView).OfType<Android.Widget.EditText>().Single().InputType));
            Do("type etxt_number 09121234567");
            Do("tap btn_positive");
            var answer = await prompt;
            Assert.Equal(DialogActions.Positive, answer.SelectedAction);
            Assert.Equal("09121234567", answer.Input);

            var progress = new Progress<int>();
            var shownProgress = Show(() => dialogs.ShowProgressDialog(new ProgressConfig { Titile = "دانلود", PositiveText = "تایید", NegativeText = "لغو" }, progress));
            // Progress<int>.Report is an explicit interface implementation, hence the cast.
            // Reporting 40 must show "(40/100)".
            Instrumentation.RunOnMainSync(() => ((IProgress<int>)progress).Report(40));
            Assert.Contains("[progress] (40/100)", Until("(40/100)"));
            // Reporting 100 must complete the dialog's task and close the dialog.
            Instrumentation.RunOnMainSync(() => ((IProgress<int>)progress).Report(100));
            await shownProgress;
            Assert.DoesNotContain("== dialog", Screen());
        }

        /// <summary>
        /// Lists a view and all its descendants depth-first, each parent before its children.
        /// </summary>
        private static System.Collections.Generic.IEnumerable<Android.Views.View> Shown(Android.Views.View view)
            => new[] { view }.Concat(view is Android.Views.ViewGroup group ? group.Children.SelectMany(Shown) : Enumerable.Empty<Android.Views.View>());

        [Fact]
        public void A17_PersianPreference_SwitchKeepsTheValueItsCommandSets()
        {
            SwitchPreference2 preference = null;
            var executed = 0;
            Instrumentation.RunOnMainSync(() =>
            {
                // The preference is built against the current top activity on the main thread, and
                // clicking it runs its command.
                preference = new SwitchPreference2(ActivityThread.TopActivity);
                preference.SetCheckedCommand = new MvvmCross.Core.ViewModels.MvxCommand<bool>(value =>
                {
                    executed++;
                    preference.Checked = value;
                });
                preference.PerformClick();
            });
            Assert.True(preference.Checked);
            // The command ran once and set Checked itself, and the preference kept that value.
            Assert.Equal(1, executed);

            // Setting Checked directly must not run the command again, so the count stays at 1.
            Instrumentation.RunOnMainSync(() => preference.Checked = false);
            Assert.False(preference.Checked);
            Assert.Equal(1, executed);
        }

        [Fact]
        public void A99_Player_TheDailyTrialLimitLeadsToBilling()
        {
            Home();
            Do("tap recyclerView 0", "[content_title]");
            // Plays items 15 to 24 until the free-version limit dialog shows instead of playback.
            // Each tap waits for either outcome.
            for (var item = 15; item < 25; item++)
            {
                var screen = Do($"tap recyclerView {item}", "<pull_2_pause>||محدودیت در نسخه رایگان");
                if (screen.Contains("محدودیت در نسخه رایگان"))
                    break;
            }
            // If the limit never appeared, this wait times out. Otherwise the dialog's positive
            // button leads to the billing screen.
            Assert.Contains("== BillingActivity: خرید برنامه", Do("tap btn_positive", "== BillingActivity"));
        }
    }
}
