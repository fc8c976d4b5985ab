/*
 * Serves the app's data from two SQLite files: a content file with Madah rows and a user file with
 * Download, ViewHistory and Favorite rows. It also returns fixed Rahnemood and Creator lists that
 * are built in memory. A platform subclass supplies EnsureDbExtractedToDisk. The first call to
 * EnsureInitialized runs it on the thread pool, then opens both connections and creates the
 * tables, and every caller awaiting that shared task continues only after both connection fields
 * are set. GetMadahanAsync, most Download methods and the two favorite writers await that task
 * before touching a connection, while the view-history methods and several others read the
 * connection fields directly and so depend on initialization having already finished. Favorite
 * changes are written first and then announced through the MvvmCross messenger.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MvvmCross.Platform;
using Peltetix.Cross.Shared.Contracts;
using SQLite;
using MvvmCross.Plugins.Messenger;
using MvvmCross.Plugins.Sqlite;
using Syberex.DataAccess.Models;
using Syberex.DataAccess.Messages;

namespace Syberex.DataAccess
{
    /// <summary>
    /// Abstract so that each platform decides how the bundled content file reaches disk; connection
    /// setup, queries and in-memory lists all live here. Each instance opens its own connections on
    /// its first initialized call and keeps its own Madah cache, so separate instances share no
    /// state.
    /// </summary>
    public abstract class SqliteDataService : IDataService
    {
        private readonly IPeltetixAppGlobals _globals;
        /// <summary>
        /// Guards only the check-and-create of _initTcs. The database work runs after the lock is
        /// released, so the lock is held only briefly and never across file or query work.
        /// </summary>
        private object _lock = new object();
        /// <summary>
        /// Null until the first EnsureInitialized call, then never replaced. Every later caller
        /// receives this same task, whether it is still running, has succeeded or has faulted.
        /// </summary>
        private TaskCompletionSource<bool> _initTcs;
        /// <summary>
        /// Name handed to the connection factory for the user file. Unlike _dbFileName, it is not
        /// passed to EnsureDbExtractedToDisk before being opened.
        /// </summary>
        private string _userDbFileName = "syberex_UsrDb.sqlite";
        /// <summary>
        /// Name of the content file. EnsureDbExtractedToDisk receives it first, and only after that
        /// returns without throwing does the connection factory open it.
        /// </summary>
        private string _dbFileName = "torrorex_syberex.sqlite";
        /// <summary>
        /// Connection to the user file, assigned inside EnsureInitialized's continuation. It is
        /// null before that, so methods that skip the initialization wait rely on an earlier call
        /// having completed it.
        /// </summary>
        private SQLiteAsyncConnection _usrConnection;
        /// <summary>
        /// Filled on the first GetMadahanAsync call and then returned as the same list object on
        /// every later call.
        /// </summary>
        private IList<Madah> _madahanCache;
        private bool _isInitialized;
        /// <summary>
        /// Connection to the content file. It is assigned in the same continuation as
        /// _usrConnection, just before the Madah table is created.
        /// </summary>
        private SQLiteAsyncConnection _connection;

        /// <summary>
        /// Only stores the globals. No file or database work happens here; it is deferred until the
        /// first method that awaits EnsureInitialized.
        /// </summary>
        public SqliteDataService(IPeltetixAppGlobals globals)
        {
            _globals = globals;
        }

        /// <summary>
        /// Resolved from the Mvx container on every access rather than cached. An IMvxMessenger
        /// therefore has to be registered by the time PublishEntityChanged runs, not when the
        /// service is constructed.
        /// </summary>
        private IMvxMessenger Messenger
        {
            get { return Mvx.Resolve<IMvxMessenger>();  }
        }

        /// <summary>
        /// Also resolved on every access. Only EnsureInitialized reads it, and only once per
        /// instance, when it obtains the two async connections.
        /// </summary>
        private IMvxSqliteConnectionFactory ConnectionFactory
        {
            get { return Mvx.Resolve<IMvxSqliteConnectionFactory>(); }
        }

        #region Madahan

        /// <summary>
        /// Waits for initialization, then reads the whole Madah table once and keeps the result.
        /// Later calls return the cached list without a query, so writes made through
        /// UpdateMadahanAsync or UpdateMadahAsync reach the table but not this list.
        /// </summary>
        public async Task<IList<Madah>> GetMadahanAsync()
        {
            // The lines after this read _connection, which is null until this task completes.
            // ConfigureAwait(false) lets the rest of the method run on whichever thread finished
            // the task instead of posting back to the caller's context; the other awaits in this
            // class use it for the same reason.
            await EnsureInitialized().ConfigureAwait(continueOnCapturedContext: false);

            // This is a null check only. An empty table yields an empty list, which is cached like
            // any other result, so an empty table is not queried again.
            if (_madahanCache == null)
            {
                // ToListAsync already returns a list. Enumerable.ToList copies it into a new List,
                // so the cache is a separate object from the one the query produced.
                _madahanCache = (
                    await _connection.Table<Madah>().ToListAsync().ConfigureAwait(false)
                ).ToList();
            }

            return _madahanCache;
        }

        /// <summary>
        /// Looks up one row by the Id column through a parameterized query; the id is boxed into an
        /// object array for the arguments. This method does not await EnsureInitialized, so
        /// _connection must already have been assigned by an earlier initialized call.
        /// </summary>
        public async Task<Madah> GetMadahAsync(int id)
        {
            var matches = await _connection.QueryAsync<Madah>(
              "SELECT * FROM Madah WHERE Id = ?", new[] { (object)id })
                                          .ConfigureAwait(continueOnCapturedContext: false);

            // Single throws when no row matches and also when more than one does. A missing id
            // therefore surfaces as an exception, not as null.
            return matches.Single();

        }
        #endregion

        #region Download Management

        /// <summary>
        /// Waits for initialization, then inserts the download into the user file, replacing any
        /// existing row it conflicts with. It returns the row count that InsertOrReplaceAsync
        /// reports.
        /// </summary>
        public async Task<int> AddOrUpdateDownloadAsync(Download download)
        {
            // Needed before the write, because _usrConnection is only assigned once initialization
            // completes.
            await EnsureInitialized().ConfigureAwait(continueOnCapturedContext: false);

            return await _usrConnection.InsertOrReplaceAsync(download).ConfigureAwait(continueOnCapturedContext: false);

        }

        /// <summary>
        /// Reads every Download row from the user file. AsEnumerable only changes the static type;
        /// the returned object is still the list the query produced.
        /// </summary>
        public async Task<IEnumerable<Download>> GetAllDownloadsAsync()
        {
            await EnsureInitialized().ConfigureAwait(continueOnCapturedContext: false);

            var dList = (await _usrConnection.Table<Download>().ToListAsync().ConfigureAwait(false));

            return dList.AsEnumerable();
        }

        /// <summary>
        /// Does the same write as AddOrUpdateDownloadAsync, but discards the affected-row count.
        /// </summary>
        public async Task InsertOrUpdateDownloadAsync(Download download)
        {
            await EnsureInitialized().ConfigureAwait(continueOnCapturedContext: false);

            await _usrConnection.InsertOrReplaceAsync(download).ConfigureAwait(continueOnCapturedContext: false);
        }

        /// <summary>
        /// Loads the whole Download table and filters it in memory rather than in SQL. With no
        /// match the result is null; if several rows share the reference id, the first one in the
        /// order the table returned wins.
        /// </summary>
        public async Task<Download> GetDownloadByRefIdAsync(long referenceId)
        {
            await EnsureInitialized().ConfigureAwait(continueOnCapturedContext: false);

            var dList = (await _usrConnection.Table<Download>().ToListAsync().ConfigureAwait(false));

            return dList.FirstOrDefault(x => x.ReferenceId == referenceId);
        }

        public async Task<Download> GetRunningDownloadAsync()
        {
            await EnsureInitialized().ConfigureAwait(continueOnCapturedContext: false);

            // The cast binds the status as its integer value rather than as the enum object.
            var dList = await _usrConnection.QueryAsync<Download>(
              "SELECT * FROM Download WHERE Status = ?", (int)DownloadStatus.Running)
                                          .ConfigureAwait(continueOnCapturedContext: false);

            // SingleOrDefault returns null when nothing is running, but it throws if two or more
            // rows are marked Running. This method therefore depends on at most one running row
            // existing at a time.
            return dList.SingleOrDefault();
        }

        /// <summary>
        /// Uses the same query shape as GetRunningDownloadAsync, for the Paused status, but does
        /// not wait for initialization, so _usrConnection must already be assigned. SingleOrDefault
        /// again throws if more than one paused row exists.
        /// </summary>
        public async Task<Download> GetPausedDownloadAsync()
        {
            var dList = await _usrConnection.QueryAsync<Download>(
              "SELECT * FROM Download WHERE Status = ?", (int)DownloadStatus.Paused)
                                          .ConfigureAwait(continueOnCapturedContext: false);

            return dList.SingleOrDefault();
        }

        /// <summary>
        /// Looks up a download by the Id column. The result is null when the id is absent and an
        /// exception is thrown when the query returns several rows.
        /// </summary>
        public async Task<Download> GetDownloadByIdAsync(int id)
        {
            await EnsureInitialized().ConfigureAwait(continueOnCapturedContext: false);

            var dList = await _usrConnection.QueryAsync<Download>(
              "SELECT * FROM Download WHERE Id = ?", id)
                                          .ConfigureAwait(continueOnCapturedContext: false);

            return dList.SingleOrDefault();
        }

        /// <summary>
        /// Returns every row with the given status, which may be an empty list. Unlike the methods
        /// above, the enum value is passed to the query uncast.
        /// </summary>
        public async Task<IEnumerable<Download>> GetAllWithStatusAsync(DownloadStatus status)
        {
            await EnsureInitialized().ConfigureAwait(continueOnCapturedContext: false);

            var dList = await _usrConnection.QueryAsync<Download>(
              "SELECT * FROM Download WHERE Status = ?", status)
                                          .ConfigureAwait(continueOnCapturedContext: false);

            return dList;

        }

        /// <summary>
        /// Builds a fixed list of 16 categories, Ids 1 to 16, in memory on each call. No database
        /// is touched, so it neither waits for initialization nor depends on a connection. These
        /// Ids are the keys that GetRahnemoodContents switches on.
        /// </summary>
        public Task<IEnumerable<RahnemoodCategory>> GetRahnemoodTitles()
        {
            var titles = new List<RahnemoodCategory>()
            {
                new RahnemoodCategory() { Id = 1, Title = "اهمیت و نقش هیئات مذهبی"},
                new RahnemoodCategory() { Id = 2, Title = "ضرورت تأسیس تشکیلاتی برای منصب مداحی"},
                new RahnemoodCategory() { Id = 3, Title = "ضرورت تشکیل انجمن های ادبی شعر"},
                new RahnemoodCategory() { Id = 4, Title = "اهمیت و نقش مداحی"},
                new RahnemoodCategory() { Id = 5, Title = "ویژگی‌های مداحی"},
                new RahnemoodCategory() { Id = 6, Title = "وظیفه مداحان"},
                new RahnemoodCategory() { Id = 7, Title = "چگونگی توصیف ائمه علیهم‌السلام"},
                new RahnemoodCategory() { Id = 8, Title = "منابع مداحان"},
                new RahnemoodCategory() { Id = 9, Title = "ویژگی‌های شعر در مداحی"},
                new RahnemoodCategory() { Id = 10, Title = "ملاک شعر خوب"},
                new RahnemoodCategory() { Id = 11, Title = "آهنگ و سبک در مداحی"},
                new RahnemoodCategory() { Id = 12, Title = "نقش مداحان در حفظ وحدت و انسجام اسلامی"},
                new RahnemoodCategory() { Id = 13, Title = "ضرورت خودسازی مداحان"},
                new RahnemoodCategory() { Id = 14, Title = "ضرورت پرداختن به مسائل روز در مداحی" },
                new RahnemoodCategory() { Id = 15, Title = "توصیه به جوان‌هایی که می‌خواهند وارد عرصه مداحی بشوند"},
                new RahnemoodCategory() { Id = 16, Title = "آسیب‌های مداحی" }
            };

            // Task.FromResult wraps the finished list in an already-completed task, so an awaiting
            // caller continues at once without suspending.
            return Task.FromResult(titles.AsEnumerable());
        }

        /// <summary>
        /// Returns the fixed items for one category, chosen by a switch on ParentId; each case's
        /// items carry that same ParentId. A new list is built on each call. Any ParentId without a
        /// case, such as 0, 17 or a negative number, leaves the empty list created before the
        /// switch, so the result is empty rather than null.
        /// </summary>
        public Task<IEnumerable<RahnemoodContent>> GetRahnemoodContents(int ParentId)
        {
            // Default result for unmatched ids. When a case matches, it is replaced by that case's
            // list.
            var content = new List<RahnemoodContent>();

            // The cases are distinct integer constants, so at most one list is chosen. Each case
            // ends with break because C# does not let control fall into the next case.
            switch (ParentId)
            {
                // Category 1 holds a single item, Id 1.
                case 1:
                    content = new List<RahnemoodContent>()
                    {
                          new RahnemoodContent() { Id = 1, Title = "اجتماعات دینی", Content = " ما مسلمان‌ها و به‌خصوص ما شیعیان، امتیازی داریم که دیگر ملیت‌ها و ادیان این امتیاز را به قدر ما ندارند و آن عبارت است از اجتماعات دینی که به شکل روبه‌رو، چهره به چهره، نفس به نفس تشکیل می‌شود که این را در جاهای دیگر دنیا و در ادیان دیگر کمتر می‌شود پیدا کرد. هست؛ نه به این قوّت، نه به این وسعت، نه به این تأثیرگذاری و محتواهای راقی", ParentId = 1, Date = "۱۳۸۷/۴/۴"},
                    };
                    break;

                // Content Ids continue across categories and are unique over the whole switch, so
                // an item's Id alone identifies it. Category 2 holds Ids 2 to 4. Some items here
                // and in later cases use String.Empty as Title, so display code gets an empty
                // string rather than null for them.
                case 2:
                    content = new List<RahnemoodContent>()
                    {
                          new RahnemoodContent() { Id = 2, Title = "تعیین حدود و ثغور مداحی", Content = " البته باید به‌تدریج طوری بشود که این سِمت مدّاحی – که واقعاً یک منصب است – حدود و ثغوری هم پیدا کند.", ParentId = 2, Date = "۱۳۶۸/۱۰/۲۸"},
                          new RahnemoodContent() { Id = 3, Title = "خصوصیات مداحی", Content = "مداحی اهل‌بیت، خیلی بالاست. هم مقام بالا و هم تأثیر زیادی در جامعه و ذهن مردم دارد. باید بدانید که چه کسی مداح است، مقدّمات کار مداحی او چیست، چه قدر شعر می‌داند، چه قدر حفظ است و چه قدر می‌تواند بخواند؟ این خصوصیات را باید مرکزی عهده‌دار شود. حالا نمی‌دانم این مراکز مرسوم باید این کار را بکنند یا خود شما به کیفیتی فکرش را می‌کنید. این چیزی است که دنیا و نیازهای جامعه‌ی امروز، غیر از آن را بر نمی‌تابد و قبول نمی‌کند. باید این طور باشد", ParentId = 2, Date = "۱۳۶۸/۱۰/۲۸"},
                          new RahnemoodContent() { Id = 4, Title = String.Empty, Content = "کسانی که رسماً این منصب را به عهده می‌گیرند و لباس مقدس ستایش اهل‌بیت علیهم‌السلام را بر تن می‌کنند و مردم، آنها را به این عنوان می‌شناسند، بایستی خصوصیاتی داشته باشند و مرکزی باشد که آنها را با این خصوصیات تشخیص بدهد و صحه بگذار", ParentId = 2, Date = "۱۳۶۸/۱۰/۲۸"},
                    };
                    break;

                // Worked example: GetRahnemoodContents(3) returns two items, Ids 5 and 6, both
                // with ParentId 3.
                case 3:
                    content = new List<RahnemoodContent>()
                    {
                          new RahnemoodContent() { Id = 5, Title = "رشد شعر", Content = "خود پیشکسوت‌های شعری به شعر بپردازند. شعر را ندهید دست آدم‌هایی که سررشته‌ای از شعر ندارند و شعر برایشان یک تفنّنِ دور از زندگی‌شان و دور از فهم و ذهنشان است. خود شماها دور هم بنشینید شعر بگویید. هر جا یک انجمنی هست و یک مجموعه‌ای دور هم جمع می‌شوند و می‌خوانند، شعر رشد پیدا می‌کند", ParentId = 3, Date = "۱۳۸۹/۳/۱۳"},
                          new RahnemoodContent() { Id = 6, Title = "نقش شعر", Content = "همین شعری که خودتان سروده‌اید و ممکن است خوب هم باشد – قضاوت کلّی نمی‌کنم – آن را در یک مجمع ادبی، وسط بگذارید و به هر کسی که آن شعر را نقد کند و اشکال به‌جایی بر این شعر وارد نماید، جایزه بدهید تا قوی بشود. یا از اشعار خوبی که دیگران دارند و یا از اشعار خوب خودتان استفاده کنید. سعی کنید این گونه سطح شعرها را بالا بیاورید.", ParentId = 3, Date = "۱۳۶۸/۱۰/۲۸"},
                    };
                    break;

                // Category 4 holds eight items, Ids 7 to 14.
                case 4:
                    content = new List<RahnemoodContent>()
                    {
                        new RahnemoodContent() { Id = 7, Title = "اهمیت مداحی", Content = "من اصرار دارم که این نکته را برای برادران عزیز مداح – چه آنهایی که به صورت حرفه‌ای مداح هستند، چه آن کسانی که گاهی در کنار کارهایشان این کار را انجام می‌دهند – تکرار بکنم که این نقش، نقش بسیار مهم و حایز اهمیت و حساسی است؛ این را کم نگیرید.", ParentId = 4, Date = "۱۳۶۹/۱۰/۱۷"},
                        new RahnemoodContent() { Id = 8, Title = "هنر مداحی", Content = "نقش هنر، نقش شعر، نقش ادبیات، نقش حضور در میدان‌های عملی در پرورش این روح ایمانی، نقشی است که بسیار بسیار کارساز و مؤثر است. شما جای مداح و ذاکر اهل‌بیت را اینجا ببینید؛ نقش ایمان‌آفرین، نقش فرهنگ‌ساز، نقش مستحکم‌کننده‌ی پیوند قلبی بین پیروان و بین آن محبوبان؛ یک چنین نقشی است. این نقش، بسیار نقش مهمی است.", ParentId = 4, Date = "۱۳۸۶/۴/۱۴"},
                        new RahnemoodContent() { Id = 9, Title = "هنر مداحی", Content = "کار مداح، استفاده‌ی از هنر برای بیان حقیقت است. خود این ایستادن، با صدای خوش و با آهنگ زیبا شعری را خواندن – هم شعر هنر است، هم آهنگ هنر است، هم صدا هنر است – با چندین هنر، انسان یک حقیقتی را بیان کند، می‌تواند تأثیر مضاعفی در ذهن مستمع و حاضر در مجلس و مخاطب شما بگذارد؛ این خیلی نعمت بزرگی است، خیلی فرصت بزرگی است.", ParentId = 4, Date = "۱۳۹۱/۲/۲۳"},
                        new RahnemoodContent() { Id = 10, Title = "نقش شعر", Content = "اگر مداحی بتواند یک شعر خوب را که دارای مضمون و محتوای خوبی باشد، با صدای خوبی بخواند، شما ببینید که چه قدر خدمت بزرگی است. بسم‌الله، این گوی و این میدان. منتها شرط اولش این است که شعر خوب باشد.", ParentId = 4, Date = "۱۳۶۸/۱۰/۲۸"},
                        new RahnemoodContent() { Id = 11, Title = "شغل مهم", Content = " مدّاحی و ستایشگری خاندان پیغمبر – که طبعاً ذکر مصائب را هم به همراه دارد – شغل خیلی مهم و بزرگی است.", ParentId = 4, Date = "۱۳۷۷/۷/۱۹"},
                        new RahnemoodContent() { Id = 12, Title = "ترکیب شعر و مداحی", Content = "مداحیِ رایج در بین ما، یک حرفه دو جانبه است؛ فقط آوازه‌خوانی و شعرخوانی نیست؛ ترکیب هنرمندانه‌ای از این دو مقوله است.", ParentId = 4, Date = "۱۳۸۰/۶/۱۸"},
                        new RahnemoodContent() { Id = 13, Title = "نقش هنرمندانه", Content = "کارتان سخت است عزیزان! کار شما بر خلاف اینکه بعضی‌ها خیال می‌کنند چهار کلمه حفظ کنیم و یک صدای بازی هم داشته باشیم، بس است؛ نه، کار، خیلی سخت است. کار، هنرمندانه، مؤثر، هدایتگر و جهت‌بخش باشد.", ParentId = 4, Date = "۱۳۸۶/۴/۱۴"},
                        new RahnemoodContent() { Id = 14, Title = "ترکیب شعر و مداحی", Content = "مداحی، معرفت‌افزایی است. مداحی، پراکندن معرفت و حکمت و امید و عقیده‌ی راسخ است. مداحی، جوشاندن چشمه‌های عواطف در دل‌ها است؛ با استفاده‌ی از هنر شعر، هنر آواز، هنر اجرا.", ParentId = 4, Date = "۱۳۹۲/۲/۱۱"},
                    };
                    break;

                // Category 5 holds Ids 15 to 17 and then 19 to 22. Id 18 is not used by any case.
                case 5:
                    content = new List<RahnemoodContent>()
                    {
                        new RahnemoodContent() { Id = 15, Title = "هنر مداحی", Content = "در کار مدّاحیِ شما چند چشمه هنری وجود دارد: شعرتان هنر است؛ صدایتان هنر است؛ آهنگی که انتخاب می‌کنید، هنر است؛ اشارات و کارهایی که انجام می‌دهید، هنر است.", ParentId = 5, Date = "۱۳۷۷/۷/۱۹"},
                        new RahnemoodContent() { Id = 16, Title = "منطق داشتن", Content = "عنصر دوم، عنصر تعقّل است؛ چون منطق، استدلال، حرف حساب، حرف درست و حرف خوب در لابلای این شعرها فراوان وجود دارد و می‌تواند ذهن‌ها را قانع کند. البته منطق، شکل‌های مختلفی دارد. گاهی برهانی است، گاهی خطابی است، گاهی شعری است؛ مقصود این است که بتواند این پیام را به اعماق ذهن مخاطب برساند و او را قانع کند.", ParentId = 5, Date = "۱۳۷۷/۷/۱۹"},
                        new RahnemoodContent() { Id = 17, Title = "حامل پیام دینی", Content = "خصوصیت سوم این است که شما حامل پیام دینی محسوب می‌شوید؛ یعنی سِمت معنوی و روحانی دارید. در دنیا خوانندگان خوب زیاد هستند و ممکن است شعرهای خوبی هم بخوانند؛ اما آنها از موضع مدّاح حرف نمی‌زنند؛ ولی شما از موضع مدّاح اهل‌بیت و از موضع معنوی و روحانی حرف می‌زنید.", ParentId = 5, Date = "۱۳۷۷/۷/۱۹"},
                        new RahnemoodContent() { Id = 19, Title = "حامل معارف و اخلاقیات بودن", Content = "من بارها توصیه کرده‌ام، باز هم توصیه می‌کنم؛ منبرتان را، مجلس‌تان را تقسیم کنید به دو قسم: قسم اول، معارف و اخلاقیات. ما امروز به اخلاقیات احتیاج داریم، به معارف احتیاج داریم.", ParentId = 5, Date = "۱۳۹۰/۳/۳"},
                        new RahnemoodContent() { Id = 20, Title = "افتخار آفرین بودن", Content = "ما احتیاج داریم که جوان ما امروز افتخار کند به این‌که متعلق به ایران اسلامی است؛ افتخار کند به وجود امام؛ افتخار کند به جمهوری اسلامی؛ افتخار کند به دین خود و به مذهب خود و به پیروی اهل‌بیت.", ParentId = 5, Date = "۱۳۹۰/۳/۳"},
                        new RahnemoodContent() { Id = 21, Title = "غیرمستقیم باشد", Content = "بهترین نحوه‌ی بیان هم بیان غیرمستقیم است. در قالب شعر خوب – اینجا – نقش شعرا معلوم می‌شود.", ParentId = 5, Date = "۱۳۹۰/۳/۳"},
                        new RahnemoodContent() { Id = 22, Title = "طالب شعر خوب بودن", Content = "شما که مداحید، وقتی طالب شعر باشید، چشمه‌ی شعر شاعر به جوش می‌آید. شما که طالب شدید، او شعر می‌گوید. وقتی شعرش به وسیله‌ی شما خوانده شد، انگیزه‌ی او برای شعر گفتن چند برابر می‌شود؛ یک هم‌افزایی به وجود می‌آید؛ او به شما کمک می‌کند، شما به او کمک می‌کنید.", ParentId = 5, Date = "۱۳۹۰/۳/۳"},
                    };
                    break;

                case 6:
                    content = new List<RahnemoodContent>()
                    {
                        new RahnemoodContent() { Id = 23, Title = "شناخت وظیفه", Content = "طبقه‌ای که با ایمان مردم، با دل مردم، با معارف مردم، با نام مبارک ائمه علیهم‌السلام و اهل‌بیت سر و کار دارد، وظیفه‌ی سنگینی دارد. برادران عزیز! این وظیفه را درست بشناسند؛ درست از آن استفاده کنند.", ParentId = 6, Date = "۱۳۸۶/۴/۱۴"},
                        new RahnemoodContent() { Id = 24, Title = "مطالب پر مغز و پر محتوا باشد", Content = "وظیفه و مسئولیت بزرگ جامعه‌ی مداح این است که مطالبش پُرمغز و پُرمحتوا باشد و به شیوه‌ی درست این را اداره کند؛ هم در مصیبت و مدایح، و هم در عزا و جشن. باید مطالب با شکل‌های مختلف و در قالب‌های مختلف بیاید.", ParentId = 6, Date = "۱۳۸۳/۵/۱۷"},
                        new RahnemoodContent() { Id = 25, Title = "انتساب به خاندان رسالت", Content = "آنچه ما وظیفه داریم، این است که خود را شایسته‌ی انتساب به آن خاندان کنیم. البته منتسب بودن به خاندان رسالت و از جمله‌ی وابستگان آنها و معروفین به ولایت آنها بودن، دشوار است.", ParentId = 6, Date = "۱۳۷۰/۱۰/۵"},
                        new RahnemoodContent() { Id = 26, Title = "امید و نشاط آفرین بودن", Content = "امروز احتیاج داریم که نسل موجود ما، نسل جوان ما، با امید، با نشاط، با خوشبینی به آینده، با ایمان به خدا، با پیوستگی قلبی به اهل‌بیت بار بیاید.", ParentId = 6, Date = "۱۳۹۰/۳/۳"},
                        new RahnemoodContent() { Id = 27, Title = "تشویق جوانان به تلاش", Content = "ما امروز به جوانی احتیاج داریم که بداند سرنوشت خود او و سرنوشت جامعه‌ی او و سرنوشت خانواده‌ی بزرگ او وابسته‌ی به کار و تلاش اوست؛ اهل تلاش باشد، اهل کار باشد، اهل جدیت باشد، اهل پیگیری باشد، اهل تنبلی نباشد، اهل وادادگی و لاابالیگری نباشد. این تربیت‌ها چه جوری انجام می‌گیرد؟ شما می‌توانید نقش ایفا کنید.", ParentId = 6, Date = "۱۳۹۰/۳/۳"},
                        new RahnemoodContent() { Id = 28, Title = "توجه به مسائل روز", Content = "ما باید بدانیم که اگر فاطمه زهرا سلام‌الله‌علیها امروز در بین ما ظاهر می‌شدند و یک ساعت، دو ساعت و یا یک روز در بین مردم می‌آمدند، ما را به چه چیزی امر می‌کردند؟ انگشت اشاره به کدام راه از راه‌هایی که در مقابل ما گشوده است، دراز می‌کردند و به ما می‌گفتند که از این راه بروید؟ ما باید آن را دنبال کنیم و در تبیین و تعلیم و معرفتی که می‌خواهیم به مستمع بدهیم، آن را ملاحظه کنیم و نیاز زمان را پُر کنیم.", ParentId = 6, Date = "۱۳۸۰/۶/۱۸"},
                    };
                    break;

                // Category 7 holds nine items, Ids 29 to 37. Four of them have an empty Title.
                case 7:
                    content = new List<RahnemoodContent>()
                    {
                        new RahnemoodContent() { Id = 29, Title = "رعایت شان ائمه", Content = "حرف من با شما برادران عزیز مداح و ذاکر این است که شماها در این زمینه خیلی وظیفه دارید. من گاهی اوقات توصیه‌هایی می‌کنم. این جور نیست که ما برای عظمت فاطمه‌ی زهرا درمانده باشیم که چه جور این عظمت را بیان کنیم و متوسل بشویم به شعر، نثر و یا کلامی؛ نه، بلکه ما به آن عظمت احتیاج داریم.", ParentId = 7, Date = "۱۳۸۳/۵/۱۷"},
                        new RahnemoodContent() { Id = 30, Title = String.Empty, Content = "حدود بیست سال پیش، این حرف‌ها را می‌زدیم و خیلی، آنها را می‌شنیدند؛ ولی نمی‌فهمیدند که ما چه می‌گوییم. می‌گفتیم فقط درباره‌ی خال و خط خیالی چهره‌ی ائمه علیهم‌السلام شعر نسرایید. شعر گفتن درباره‌ی زلف و ابروی و چشم و عارض امام که تعریف نیست.", ParentId = 7, Date = "۱۳۶۸/۱۰/۲۸"},
                        new RahnemoodContent() { Id = 31, Title = String.Empty, Content = "بیان برجستگی علمی از مسایل زندگی و برجستگی‌های عملی علی علیه‌السلام بگویید. در آن روز، این مسایل برایشان روشن نبود؛ اما امروز چگونه است؟ امروز، برای همه روشن است.", ParentId = 7, Date = "۱۳۶۸/۱۰/۲۸"},
                        new RahnemoodContent() { Id = 32, Title = "توجه به ابعاد معنوی", Content = "وقتی راجع به امیرالمؤمنین شعری خوانده می‌شود، باید هم مقام معنوی علی علیه‌السلام – که ما از او خبر کمی داریم و از ذهن و فکر و دلِ ما آدم‌های پایین و متوسط پنهان است – و هم عبادت و مظلومیت و حکومت و عدل و ضعیف.", ParentId = 7, Date = "۱۳۸۰/۶/۱۸"},
                        new RahnemoodContent() { Id = 33, Title = "بیان زندگی ائمه", Content = "زندگی امیرالمؤمنین را بیان کنیم تا بین او و خصومش در تاریخ و امروز مقایسه شود.", ParentId = 7, Date = "۱۳۶۸/۱۰/۲۸"},
                        new RahnemoodContent() { Id = 34, Title = String.Empty, Content = "امروز شما خوب می‌توانید اینها را تصویر کنید. اول برای خود و بعد برای دیگران تصویر کنید. جهاد امیرالمؤمنین، چیز مهمی است. از دوران کودکی – مثلاً از سن یازده یا سیزده سالگی – که او به عنوان یک انسان خودش را درک کرد، تا آخر عمر با دشمنان خدا مشغول مبارزه بود و بالاخره در این راه هم جان داد. یک شاعر، چه قدر خوب می‌تواند این را بیان کند. یک گوینده، چه‌قدر خوب می‌تواند این را در ذهن‌ها و تا آن اعماق دل مردم نفوذ بدهد.", ParentId = 7, Date = "۱۳۶۸/۱۰/۲۸"},
                        new RahnemoodContent() { Id = 35, Title = String.Empty, Content = "عدم استفاده از مدح‌های بی معنا: چیز دیگری که بنده در بعضی از خوانندگان جلسات مداحی اطلاع پیدا کردم، استفاده‌ی از مدح‌ها و تمجیدهای بی‌معناست، که گاهی هم مضر است.", ParentId = 7, Date = "۱۳۸۴/۵/۵"},
                        new RahnemoodContent() { Id = 36, Title = "بیان معارف شیعی", Content = "معارف شیعه در اوج اعتلاست. معارف شیعی ما معارفی است که یک فیلسوفِ در غرب پرورش یافته‌ی با مفاهیم غربی و بزرگ شده‌ی آشنای با معارف فلسفیِ غرب مثل هانری‌کُربن را می‌آورد دو زانو جلوی علامه‌ی طباطبایی می‌نشاند؛ او را خاضع می‌کند و می‌شود مروج شیعه و معارف آن در اروپا. می‌شود معارف شیعه را در همه‌ی سطوح عرضه کرد؛ از سطوح ذهن متوسط و عامی بگیرید تا سطوح بالاترین فیلسوف‌ها. ما با این معارف نباید شوخی کنیم.", ParentId = 7, Date = "۱۳۸۴/۵/۵"},
                        new RahnemoodContent() { Id = 37, Title = "بیان ارزش‌های ائمه", Content = "ارزش اباالفضل، ارزش حبیب‌ بن ‌مظاهر، ارزش جُون در اینهاست، نه در قد رشیدش یا بازوی پیچیده‌اش. قد رشید که خیلی در دنیا هست؛ ورزشکارهای زیبایی اندام که خیلی هستند؛ اینها که در معیار معنوی ارزش نیست. گاهی روی این تعبیرها تکیه هم می‌شود! حالا یک وقت شاعری در یک قصیده‌ی سی، چهل بیتی اشاره‌یی هم به جمال حضرت اباالفضل می‌کند؛ آن یک حرفی است؛ ما نباید خیلی خشکی به خرج دهیم و سختگیری کنیم؛ اما این‌که ما همه‌اش بیاییم روی ابروی کمانی و بینی قلمی و چشم خمار این بزرگواران تکیه کنیم، این‌که مدح نشد؛ در مواردی ضرر هم دارد؛ در فضاهایی این کار خوب نیست.", ParentId = 7, Date = "۱۳۹۲/۲/۱۱"},
                    };
                    break;

                // Category 8 holds ten items, Ids 38 to 47.
                case 8:
                    content = new List<RahnemoodContent>()
                    {
                        new RahnemoodContent() { Id = 38, Title = "قرآن", Content = "برای حرکت دادن یک جامعه‌ی مسلمان، بهترین ابزارتان آیات قرآن است. این، چیز خیلی عجیبی است؛ کهنه نشده و کهنه نمی‌شود. با توجه به اینها، هرجا هستید، برای صیقل زدن به این سلاح و کامل کردن و در دست گرفتن آن تلاش کنید.", ParentId = 8, Date = "۱۳۷۰/۱۰/۵"},
                        new RahnemoodContent() { Id = 39, Title = "ادعیه", Content = "در دعاها و زیارت‌های ما، تعبیرات عاشقانه و خیلی خوبی هست که حقایقی را نشان می‌دهد؛ اینها را محور باید قرار داد. آنچه را که مثلاً شیخ و ابن‌طاووس و مفید و دیگر بزرگان در کتاب‌هایشان گفته‌اند، اینها را بایستی محور قرار داد. بعد آنها را در یک ارایه‌ی هنری، به شکل زیبا و شایسته‌ای بیان کرد.", ParentId = 8, Date = "۱۳۶۹/۱۰/۱۷"},
                        new RahnemoodContent() { Id = 40, Title = "زیارات", Content = "برای مناقب ائمه، از زیارت‌ها، به‌خصوص زیارت جامعه‌ی کبیره استفاده کنید. بنابراین شما دیگر هیچ احتیاجی ندارید که مبالغاتی را در ذهن خودتان خلق کنید. آنچه که باید در باب ائمه علیهم‌السلام گفته شود، در زیارت جامعه هست. شما می‌توانید یک فقره از فقرات زیارت جامعه را – حالا شاید صدها فقره است – انتخاب کنید و با توجه به قریحه‌ی شعری و تخیل و فرآوری ذهنی خودتان، یک غزل زیبا و ناب از آب در بیاورید. ظرفیت این معارف این‌قدر بالاست.", ParentId = 8, Date = "۱۳۹۰/۳/۲۵"},
                        new RahnemoodContent() { Id = 41, Title = "مناجات", Content = "مناجات هم جزو شعر آیینی است. شعر آیینی فقط مسئله‌ی مدح و مرثیه نیست؛ مناجات هم جزو شعر آئینی است. برای این‌که مضمون مناجات را درست پیدا کنیم، بهترین مرجع، دعاهاست.", ParentId = 8, Date = "۱۳۹۰/۳/۲۵"},
                        new RahnemoodContent() { Id = 42, Title = "مطالعه", Content = "صاحب حرفه‌ی مداحی که خود را مفتخر کرده است به این‌که در این راه خدمت و کار کند، اگر بخواهد همه‌ی این خصوصیات را جمع کند، اولاً احتیاج دارد به مطالعه و کار. به قول معروف، بی‌مایه فطیر است. احتیاج به مطالعه هست، احتیاج به کار هست.", ParentId = 8, Date = "۱۳۹۰/۳/۳"},
                        new RahnemoodContent() { Id = 43, Title = "دیوان صائب", Content = "ما غزلیات زیادی داریم. شما به دیوان صائب نگاه کنید. من یک وقت چند بیت از این اشعار را تصادفی انتخاب کردم و به بعضی از برادرهای مداح گفتم روی اینها کار کنید. دیوان صائب غزل‌های بسیار خوب و مفیدی دارد که در دل‌ها اثر می‌گذارد. دیگران هم از این‌گونه اشعار دارند.", ParentId = 8, Date = "۱۳۹۲/۲/۱۱"},
                        new RahnemoodContent() { Id = 44, Title = "کتاب‌های معتبر", Content = "این همه مناقب اهل‌بیت علیهم‌السلام در کتاب‌های معتبر وجود دارد؛ از آنها استفاده بشود؛ از گفته‌های افرادی که خودشان سندند، ثقه و معتبرند.", ParentId = 8, Date = "۱۳۹۰/۳/۳"},
                        new RahnemoodContent() { Id = 45, Title = "اشعار دینی و مذهبی", Content = "اگر بناست شعر محتوایی داشته باشد، بهترین محتواها همین محتواهای شعر دینی و شعر مذهبی است با عرض وسیع و ان‌شاءالله دنبال کنید.", ParentId = 8, Date = "۱۳۹۲/۲/۱۱"},
                        new RahnemoodContent() { Id = 46, Title = "کتب شعر", Content = "شعر خوب و حکمت‌آمیز وجود دارد که اگر کسی بخواهد ده سال تکراری نخواند، می‌تواند در تمام موضوعات، شعر بیرون بیاورد. از شعرای قدیم بگیرید، تا شعرای امروز و شعرهای خوب.", ParentId = 8, Date = "۱۳۶۸/۱۰/۲۸"},
                        new RahnemoodContent() { Id = 47, Title = String.Empty, Content = "اشعار قوی فارسی را در کتاب‌های گوناگون پیدا کنید و آنهایی را که برای تفهیم مفاهیم و عقاید و اخلاق اسلامی و یا بینش سیاسی و یا هر آنچه که امروز جامعه‌ی اسلامی به آن نیاز دارد و مناسب است، برگزینید و بیاورید در محافل بخوانید.", ParentId = 8, Date = "۱۳۶۸/۱۰/۲۸"},
                    };
                    break;

                case 9:
                    content = new List<RahnemoodContent>()
                    {
                        new RahnemoodContent() { Id = 48, Title = "خوب و مفید بودن", Content = "یک‌وقت یکی از برادران مداح می‌گفت ما اگر از شعرهای خوب و شعرای بزرگ شعری انتخاب کنیم، مردم نمی‌فهمند؛ بنابراین مجبوریم از این شعرها استفاده کنیم. این‌طوری نیست؛ من این را قبول ندارم. وقتی با زبان شعر با مردم حرف بزنید، هرچه شعر پیچیده هم باشد، وقتی مداح با هنر مداحی خود توانست این را کلمه کلمه به مردم القاء و مخاطبه کند، در دل مردم اثر می‌گذارد.", ParentId = 9, Date = "۱۳۹۲/۲/۱۱"},
                        new RahnemoodContent() { Id = 49, Title = "محکم، قوی، خوش‌مضمون و قانع کننده", Content = "شعر شما باید خوب، محکم، قوی، خوش‌مضمون و قانع کننده باشد. گاهی قصیده‌ای که شما می‌خوانید، به اندازه چند منبرِ یک منبریِ خوش‌بیان تأثیر می‌گذارد. گاهی یک بیت شعرِ بجا به قدر یک کتاب قیمت دارد. اینها آسان و مجّانی به دست نمی‌آید. انسان باید زحمت بکشد، کار و تلاش کند.", ParentId = 9, Date = "۱۳۷۷/۷/۱۹"},
                        new RahnemoodContent() { Id = 50, Title = "متین و قوی", Content = "شعر خوب را بیابد، آن را حفظ کند و بخواند. البته امروز خوشبختانه معمول شده که شعر را از رو بخوانند. به نظر ما اشکالی هم ندارد؛ اما قدیمی‌ها عیب می‌دانستند که از رو بخوانند. البته اگر مدّاحان شعر را حفظ کنند، یک هنر اضافه هم خواهند داشت؛ اما اگر حفظ نکنند، اشکالی ندارد. مهم این است که شعر، خوب، متین، قوی و خوش‌مضمون باشد. ", ParentId = 9, Date = "۱۳۷۷/۷/۱۹"},
                        new RahnemoodContent() { Id = 51, Title = "بیان منقبت اهل‌بیت علیهم‌السلام", Content = " بهترین مجموعه‌ی شعری که می‌شود در یک منبرِ مداحی انسان فکر کند، چیزی است که در آن، اولاً منقبت اهل‌بیت علیهم‌السلام باشد. ذکر مناقب آنها دل‌ها را روشن می‌کند، شاد می‌کند، شوق را در انسان برمی‌انگیزد، اشک را از چشم‌ها جاری می‌کند. البته منظور، مناقب متقن است. این‌جور نباشد که انسان به حرف‌های سست تکیه کند.", ParentId = 9, Date = "۱۳۹۰/۳/۳"},
                        new RahnemoodContent() { Id = 52, Title = "دینی، پرمغز و زیبا", Content = "شعر خوب، شعر پرمغز و البته شعر زیبا. خود هنر شعر اثر هم می‌گذارد. وقتی شعر خوب بود، وقتی استخوان‌بندی شعر، الفاظ شعر، خوب بود – شعرِ خوب، با مضمون خوب – تأثیرش بیشتر هم هست؛ به‌علاوه که سطح ذهن مردم و فکر مردم را هم بالا می‌آورد.", ParentId = 9, Date = "۱۳۹۱/۲/۲۳"},
                        new RahnemoodContent() { Id = 53, Title = "اثرگذار", Content = "شعر را از لحاظ هنری، سطح خوب انتخاب کنید؛ چون اثرگذار است. شعر خوب و شعر هنری، همان خاصیت عمومی هنر را دارد. خاصیت عمومی هنر این است که بدون این‌که خود گوینده حتّی در خیلی از موارد توجه داشته باشد و غالباً بدون این‌که مستمع توجه داشته باشد، اثر می‌گذارد.", ParentId = 9, Date = "۱۳۸۴/۵/۵"},
                        new RahnemoodContent() { Id = 54, Title = "افزایش ایمان", Content = "وقتی شعر را می‌خوانیم، به فکر باشیم که از این شعر ما ایمان مخاطبان ما زیاد شود. پس، هر شعری را نمی‌خوانیم؛ هرجور خواندنی را انتخاب نمی‌کنیم؛ جوری می‌خوانیم که لفظ و معنا و آهنگ، مجموعاً اثرگذار باشد. در چه؟ در افزایش ایمان مخاطب.", ParentId = 9, Date = "۱۳۸۶/۴/۱۴"},
                        new RahnemoodContent() { Id = 55, Title = "درست و خوب انتخاب کردن", Content = "شعر را بایستی درست و خوب انتخاب کرد. شعر یکی از نمادهای برجسته‌ی هنر است. هر بافته‌ی نظمی، شعر نیست؛ شعر خصوصیات خودش را دارد؛ باید شعر انتخاب کرد.", ParentId = 9, Date = "۱۳۹۰/۳/۳"},
                    };
                    break;

                case 10:
                    content = new List<RahnemoodContent>()
                    {
                        new RahnemoodContent() { Id = 56, Title = "لفظ خوب", Content = " اولاً لفظ شعر، لفظِ خوب باشد.", ParentId = 10, Date = "۱۳۸۶/۴/۱۴"},
                        new RahnemoodContent() { Id = 57, Title = "ماندگار", Content = "گاهی یک شاعر، یک بیت شعر می‌گوید که از چند ساعت حرف زدن یک سخنورِ توانا گویاتر است. یک بیت یا یک مصرع شعر، در ذهن‌ها می‌ماند و مردم آن را می‌فهمند و تکرار می‌کنند و نتیجتاً ماندگار می‌شود.", ParentId = 10, Date = "۱۳۶۸/۱۰/۲۸"},
                        new RahnemoodContent() { Id = 58, Title = "تأثیرگذار", Content = "یک هنر عالی، ولو مخاطب آن هنر تشخیص ندهد که این عالی است، اما تأثیر او در نفس آن مخاطب، تأثیر عمیق‌تری خواهد بود از یک هنر سطحیِ مبتذل بازاری؛ فایده‌اش این است.", ParentId = 10, Date = "۱۳۸۶/۴/۱۴"},
                        new RahnemoodContent() { Id = 59, Title = "لفظ قوی", Content = "مضامین جذاب و آموزنده لفظ، باید لفظ قوی، خوب، زیبا؛ مضامین، مضامین جذاب، جالب، تازه، غیرتکراری و مطلب – که عمده این است – آموزنده باشد.", ParentId = 10, Date = "۱۳۸۶/۴/۱۴"},
                        new RahnemoodContent() { Id = 60, Title = "دارای مفاهیم اسلامی", Content = "یکی از چیزهایی که باید در این اشعار باشد، عبارت از مفاهیم بلند اسلامی – مثلاً در باب توحید یا نبوت – است. بهترین اشعار قدما در باب توحید و نبوت، همین مدایحی است که شعرای بزرگ ما در مقدمه‌ی دیوان‌ها و مثنوی‌های‌شان ذکر کرده‌اند و گفته‌اند.", ParentId = 10, Date = "۱۳۶۸/۱۰/۲۸"},
                    };
                    break;

                // Category 11 is the largest, with 13 items, Ids 61 to 73.
                case 11:
                    content = new List<RahnemoodContent>()
                    {
                        new RahnemoodContent() { Id = 61, Title = "آهنگ و سبک در مداحی", Content = "توجه به موسیقی اصیل ایرانی ما در قدیم از زبان موسیقی‌دان‌های معروف شنیده بودیم که می‌گفتند موسیقی اصیل ایرانی را نوحه‌خوان و شبیه‌خوان‌ها حفظ کرده‌اند؛ موافق‌خوان، مخالف‌خوان، علی‌اکبرخوان، قاسم‌خوان. هر کدام یک دستگاهی را به اینها می‌دادند که باید در آن دستگاه بخوانند. این موجب شد که موسیقی نانوشته‌ی ایرانی – که نه نُت داشت، نه نوشته داشت و نه چیز دیگری داشت – بتواند برسد به دست کسانی که اینها را با نُت و شیوه‌های جدید بتوانند ثبت و ضبط کنند.", ParentId = 11, Date = "۱۳۸۶/۴/۱۴"},
                        new RahnemoodContent() { Id = 62, Title = "پرهیز از تقلید غلط", Content = "چه خواننده‌ی جلسه‌ی مداحی، ناگهان بیاید آهنگ‌های اروپایی را – آن هم به شکل غلط و نابلد بنا کند خواندن؛ سبک‌هایی که فرض کنید حالا فلان خواننده‌ی غربی یا مقلد عربِ آن غربی یک‌وقتی خوانده، ما این را از او یاد بگیریم و بنا کنیم خواندن! که قبل از انقلاب هم متأسفانه همین کارها را کردند.", ParentId = 11, Date = "۱۳۸۶/۴/۱۴"},
                        new RahnemoodContent() { Id = 63, Title = "پرهیز از تقلید غلط", Content = "حالا مثلاً مداح یا خواننده‌ی ما بیاید در رادیو و تلویزیون به تقلید – آن هم غلط – آهنگ غربی یا آهنگ مجالس لهو را در مجلس ایمان و در مجلس معنویت تکرار کند، این درست نیست؛ این غلط است.", ParentId = 11, Date = "۱۳۸۶/۴/۱۴"},
                        new RahnemoodContent() { Id = 64, Title = "عدم استفاده از آهنگ بد", Content = "نوآوری، درست؛ اما نه این‌جور. این مربوط به آهنگ است. البته صدای خوب را می‌توان با آهنگ بد خراب کرد؛ صدای متوسط را می‌توان با آهنگ خوب آرایش داد. خود آهنگ یک مسئله است.", ParentId = 11, Date = "۱۳۸۶/۴/۱۴"},
                        new RahnemoodContent() { Id = 65, Title = "آهنگ خاص", Content = "هر آهنگ و آوازی به درد شما نمی‌خورد. آهنگ و آواز خاصی به درد شما می‌خورد، آن هم با شیوه‌ی بیان خاص مداحی.", ParentId = 11, Date = "۱۳۸۹/۳/۱۳"},
                        new RahnemoodContent() { Id = 66, Title = "پرهیز از تقلید غلط", Content = "من شنیده‌ام در مواردی از آهنگ‌های نامناسب استفاده می‌شود. مثلاً فلان خواننده‌ی طاغوتی یا غیرطاغوتی شعر عشقیِ چرندی را با آهنگی خوانده؛ حالا ما بیاییم در مجلس امام حسین و برای عشاق امام حسین، آیات والای معرفت را در این آهنگ بریزیم و بنا کنیم آن را خواندن؛ این خیلی بد است.", ParentId = 11, Date = "۱۳۸۴/۵/۵"},
                        new RahnemoodContent() { Id = 67, Title = "ساخت آهنگ خوب", Content = "خودتان آهنگ بسازید. این همه ذوق و این همه هنر وجود دارد. یقیناً در جمع علاقه‌مندان به این جریان کسانی هستند که می‌توانند آهنگ‌های خوبِ مخصوص مداحی بسازند؛ آهنگ عزا، آهنگ شادی.", ParentId = 11, Date = "۱۳۸۴/۵/۵"},
                        new RahnemoodContent() { Id = 68, Title = "استفاده از آهنگ شاد برای اعیاد", Content = " این را هم عرض بکنم که آهنگ شادی از آهنگ عزا جداست. الان معمول شده که برای روزهای عید جلساتی تشکیل می‌دهند. بنده مخالف این کار نیستم؛ بد هم نیست که دست می‌زنند. البته اگر از رادیو بشنویم – که بنده خودم گاهی از رادیو شنیده‌ام – و شعر را درست گوش نکنیم، خیال می‌کنیم دارند سینه می‌زنند! هم لحن، سینه‌زنی است؛ هم آن دستی که می‌زنند، مثل زدن روی سینه است. این چه شادی‌ای شد؟!", ParentId = 11, Date = "۱۳۸۴/۵/۵"},
                        new RahnemoodContent() { Id = 69, Title = String.Empty, Content = "اگر برای روزهای شادی، آهنگ‌های مناسب – نه آهنگ‌های مبتذل، نه آهنگ‌های طاغوتی، نه آهنگ‌های حرام – و شیوه‌های خوب انتخاب کنند، مؤثرتر و بهتر است. این‌طور نباشد که چون به روضه‌خوانی عادت کرده‌ایم، روز شادی هم که می‌خواهیم حرف بزنیم، لحن‌مان بشود لحن روضه‌خوانی.", ParentId = 11, Date = "۱۳۸۴/۵/۵"},
                        new RahnemoodContent() { Id = 70, Title = "سنگین، متین و مناسب بودن آهنگ", Content = "بعضی از آهنگ‌هایی هم که انسان گوشه و کنار می‌شنفد یا به گوش انسان می‌رسد، آهنگ‌های مناسبی نیست؛ حالا گیرم که چهار نفر را هم جذب کند. نه، آهنگ باید سنگین، متین و متناسب با محتوایی باشد که شما دارید عرضه می‌کنید؛ خدای نکرده به سمت آهنگ‌های حرام و آهنگ‌هایی که گناه است، سوق پیدا نکند. این هم خیلی نکته‌ی اساسی و مهمی است.", ParentId = 11, Date = "۱۳۸۹/۳/۱۳"},
                        new RahnemoodContent() { Id = 71, Title = "پرهیز از تقلید غلط", Content = "هر شعری، هر تصنیفی، هر ترانه و آهنگی که خوانده شد، قابل تقلید نیست. چیزهایی هست که خودش فی نفسه حرام است.", ParentId = 11, Date = "۱۳۸۹/۳/۱۳"},
                        new RahnemoodContent() { Id = 72, Title = String.Empty, Content = "آهنگ خوب به معنای تقلید از آهنگ موسیقی‌های لهویِ مضلّ عن سبیل الله نیست؛ این را توجه داشته باشید. بعضی از آهنگ‌ها، آهنگ‌های بدی است، آهنگ‌های غلطی است، آهنگ‌های لهوی است؛ این را نباید به وادی حرفه‌ی مداحی و خواندن مداحی کشاند.", ParentId = 11, Date = "۱۳۹۰/۳/۳"},
                        new RahnemoodContent() { Id = 73, Title = "نوآوری در آهنگ", Content = "عیبی ندارد که شکل‌های جدیدی را در خواندن و قرائت اشعار و آهنگ‌سازی‌های گوناگون ابتکار کنید؛ اما از این تشابه و تداخل بپرهیزید. البته آهنگ‌های لهویِ مضلّ عن سبیل الله را می‌گویم، نه حالا هر آهنگی که یک وقتی در یک مضمون دیگری خوانده شده، آن را بخواهیم منع کنیم؛ نه، آهنگ‌هایی که لهوی است و مضلّ عن سبیل الله است؛ اینها را نیاورید.", ParentId = 11, Date = "۱۳۹۰/۳/۳"},
                    };
                    break;

                case 12:
                    content = new List<RahnemoodContent>()
                    {
                        new RahnemoodContent() { Id = 74, Title = "عدم تحریک عصبیت‌های مذهبی", Content = "یکی از چیزهایی که من به‌خصوص می‌خواهم تکیه کنم، مسئله‌ی «انسجام اسلامی» است که ما گفتیم. انسجام اسلامی یعنی عصبیت‌های بین‌المذاهبی مسلمان‌ها نباید تحریک شود. شما نباید کاری کنید که عصبیت آن مسلمانِ غیرشیعه علیه شما تحریک شود؛ او هم متقابلاً نباید کاری کند که غیرت و عصبیت شما را علیه خودش تحریک کند. آنها همین را می‌خواهند.", ParentId = 12, Date = "۱۳۸۶/۴/۱۴"},
                        new RahnemoodContent() { Id = 75, Title = String.Empty, Content = "کاری کنند که عصبیت‌های شیعه و سنی را زنده کنند. به آنها تفهیم کنند اینها شیعه‌اند؛ اینها صحابه را سب می‌کنند؛ اینها مقدسین شما را چنین و چنان می‌کنند. جدایی بیندازند؛ آنها این را می‌خواهند. منادی وحدت شیعه و سنی، از اوّلی که این فکرها پیدا شده، این چیزها مورد نظرش بوده است. یک عده‌ای چرا نمی‌فهمند؟", ParentId = 12, Date = "۱۳۸۶/۴/۱۴"},
                        new RahnemoodContent() { Id = 76, Title = "حفظ وحدت", Content = "وحدت را حفظ کنید. اگر دیدید در جامعه بین شما کسانی هستند که عکس این رفتار می‌کنند، آنها را طردشان کنید؛ مخالفت خودتان را به آنها ابراز و اعلام کنید؛ اینها ضرر می‌زنند؛ ضربه می‌زنند. ضربه‌ای به اسلام می‌زنند، ضربه‌ای به تشیع می‌زنند، ضربه‌ای به جامعه‌ی اسلامی می‌زنند. این از جمله مسائل بسیار مهم است.", ParentId = 12, Date = "۱۳۸۶/۴/۱۴"},
                        new RahnemoodContent() { Id = 77, Title = "همدلی", Content = "تفرقه‌ی بین مؤمنین کارِ خدایی نیست، برای هدفِ خدایی انجام نمی‌گیرد؛ کار شیطانی است؛ کار شیطانی است. ایجاد بغضاء و کینه بین مؤمنین، فضای اختلاف را به وجود آوردن، این کار شیطان است، کار خدایی نیست. کار خدایی همدلی است.", ParentId = 12, Date = "۴/۴/۱۳۸۷"},
                        new RahnemoodContent() { Id = 78, Title = "اختلاف افکنی", Content = "شما اینجا یک شعری بخوانید، امروز هم که ویدئو و اینترنت و وسائل گوناگون انتقال پیام وجود دارد؛ عکس و تفصیلات آن برود در فلان نقطه، چهار تا آدم جاهلِ متعصب را تحریک کند، بیندازد به جان یک مشت زن و بچه‌ی بی‌گناه، خون اینها را بریزد. مراقب این چیزها باشید.", ParentId = 12, Date = "۱۳۹۲/۲/۱۱"},
                        new RahnemoodContent() { Id = 79, Title = String.Empty, Content = "این‌که بنده این همه اصرار می‌کنم، تأکید می‌کنم برای این‌که اختلافات مذهبی و طایفه‌ای را کمرنگ کنید، برای این است. کسی خیال نکند که اگر ما بخواهیم نعمت این عشقی که دل‌های مردم ما را بحمدالله پر کرده و مالامال از محبت اهل‌بیت است، شکرگزاری کنیم و این عواطف را تحریک کنیم، راهش آن است؛ نه، اشتباه است.", ParentId = 12, Date = "۱۳۹۲/۲/۱۱"},
                        new RahnemoodContent() { Id = 80, Title = String.Empty, Content = "اختلاف‌افکنی یا تحریک عصبیت‌های اختلاف‌افکن، مصلحت نیست؛ نه امروز مصلحت است، نه زمان امام صادق علیه‌السلام مصلحت بود؛ آنها هم جلویش را گرفتند. بعضی از افراد سطحی‌نگر به این مسئله توجه ندارند.", ParentId = 12, Date = "۱۳۹۲/۲/۱۱"},
                    };
                    break;

                case 13:
                    content = new List<RahnemoodContent>()
                    {
                        new RahnemoodContent() { Id = 81, Title = "توجه به اخلاق", Content = "عزیزان من! مردم از صدای شما خوششان می‌آید، از شعر شما لذت می‌برند، از اجرای شما – چه در مدحتان، چه در مصیبت‌تان – دلهای‌شان تکان می‌خورد و اشک می‌ریزند؛ اما به خود شما هم نگاه می‌کنند. اگر شما از لحاظ اخلاق، از لحاظ تدین، از لحاظ عفت، نمود تحسین‌آوری داشتید، همه‌ی آنچه را که عرض کردیم، به صورت مضاعف در مردم اثر خواهد کرد.", ParentId = 13, Date = "۱۳۹۲/۲/۱۱"},
                        new RahnemoodContent() { Id = 82, Title = "تزلزل اخلاقی", Content = "اما اگر خدای نکرده به‌عکس شد؛ مردم نشانه‌ی تزلزل اخلاقی، نشانه‌ی عقب‌ماندگی از لحاظ اخلاق و رفتار و خدای نکرده عفت و این چیزها مشاهده کنند، اثر این هنرها و زیبایی‌هایی که در کار شما هست، از بین خواهد رفت؛ این را مراقب باشید.", ParentId = 13, Date = "۱۳۹۲/۲/۱۱"},
                        new RahnemoodContent() { Id = 83, Title = "مراقبت از خود", Content = "همه‌مان باید مراقب باشیم؛ ما عمامه‌ای‌ها بیشتر از دیگران، گویندگان مذهبی بیشتر از دیگران، نامداران عرصه‌ی دین و تقوا بیشتر از دیگران. همه باید مراقب باشیم؛ شما هم همین طور.", ParentId = 13, Date = "۱۳۹۲/۲/۱۱"},
                        new RahnemoodContent() { Id = 84, Title = String.Empty, Content = "شما کسانی که در عرصه‌ی دین و معرفت و امور الهی دارید کار می‌کنید، خیلی باید مراقب باشید؛ مراقب اخلاق، مراقب پاکی زبان، پاکی دامان، پاکی دل، پاکی دست. خدای متعال به شما کمک کند.", ParentId = 13, Date = "۱۳۹۲/۲/۱۱"},
                        new RahnemoodContent() { Id = 85, Title = "نصیحت", Content = "امروز ما محتاج نصیحتیم. برای رشد اخلاق در جامعه، برای گسترش خلقیات خوب، برای اعتلای روحیه‌ی همدلی و برادری و صفا و اخوتی که در جامعه‌ی دینی مطلوب است، احتیاج داریم به نصیحت.", ParentId = 13, Date = "۱۳۸۴/۵/۵"},
                        new RahnemoodContent() { Id = 86, Title = "عبودیت", Content = "اساس و جوهر کار، عبودیّت است. من و شما هم باید از همین جاده برویم. البته این قلّه‌ها خیلی بالاست. اگر چشم ما بتواند این قلّه‌ها را ببیند، خیلی باید خدا را شکرگزار باشیم؛ چه برسد که به آن‌جاها برسیم؛ لیکن باید برویم؛ راه این است. این دامنه‌ها را باید به قدر قدرت و توانمان طی کنیم؛ که اگر این‌طور شد، به قدر ظرفیت‌مان بهره خواهیم برد.", ParentId = 13, Date = "۱۳۸۴/۵/۵"},
                        new RahnemoodContent() { Id = 87, Title = String.Empty, Content = "برادران و خواهران عزیز! من و شما باید دنبال عبودیت خدا باشیم. تمجید از فاطمه‌ی زهرا نتیجه‌اش باید این باشد.", ParentId = 13, Date = "۱۳۸۴/۵/۵"},
                        new RahnemoodContent() { Id = 88, Title = "توجه به خدای متعال", Content = "توصیه‌ی ما این است: تلاوت قرآن، انس با قرآن، انس با حدیث، آشنایی با معارف اهل‌بیت از طریق حدیث، و بالاتر از همه، توجه به خدای متعال، حفظ و تقویت رشته‌ی ارتباط قلبی با ذات اقدس احدیت، با دعا، با توسل، با ذکر، با خشوع، با نماز نافله.", ParentId = 13, Date = "۱۳۹۰/۳/۳"},
                    };
                    break;

                case 14:
                    content = new List<RahnemoodContent>()
                    {
                        new RahnemoodContent() { Id = 89, Title = "توجه به نیاز جامعه", Content = "به نیاز امروز جامعه‌ی اسلامی نگاه کنید، ببینید چقدر ملت ما، جوان‌ها و جامعه‌ی ما در کشاکش طوفان‌های گوناگونِ تهاجم سیاسی و فرهنگی و انواع و اقسام تلقینات و تبلیغات، به نگاه نو، به روحیه‌ی سرشار از امید، به دل لبالب از اطمینانِ به آینده، فهمیدن راه روشن احتیاج دارد. این را همه باید انجام دهند؛ هر کسی به یک نحوی. و شما می‌توانید سهم وافری در این زمینه داشته باشید. به هر حال، مجموعه‌های اساتید و پیشکسوت‌های مداحی می‌توانند کارهای خوبی انجام دهند، امیدواریم ان‌شاءالله انجام دهند.", ParentId = 14, Date = "۱۳۸۷/۴/۴"},
                        new RahnemoodContent() { Id = 90, Title = "توجه به انقلاب", Content = "یک نقطه‌ی اساسی هم این است که ما وضعیت کنونی انقلاب را همواره هم در یاد خودمان داشته باشیم، هم در حوزه‌ی شعاع گفتاری خودمان، تأثیر نفس خودمان را به یاد دیگران بیاوریم.", ParentId = 14, Date = "۱۳۸۷/۴/۴"},
                        new RahnemoodContent() { Id = 91, Title = String.Empty, Content = "عزیزان من! انقلاب یک حادثه در تاریخ ایران فقط نبود؛ این یک حادثه در تاریخ جهان و در تاریخ بشریت بود. بر روی این نکته من تکیه و تأکید می‌کنم – این شعار نیست، این تدقیق در یک حقیقت است – که این یک حادثه در تاریخ بشریت است. هر چه زمان بیشتر بگذرد، بیشتر این حقیقت روشن خواهد شد.", ParentId = 14, Date = "۱۳۸۷/۴/۴"},
                    };
                    break;

                case 15:
                    content = new List<RahnemoodContent>()
                    {
                        new RahnemoodContent() { Id = 92, Title = "احراز صلاحیت", Content = "امروز اگر چنانچه بپرسند: «آقا حرفه‌ی مداحی به چی احتیاج دارد؟»، «یکی بخواهد مداح بشود، از امروز شروع کند، چه چیزی نیاز دارد؟»، دو سه چیز را می‌شمارید دیگر؛ می‌گویید باید صدایش خوب باشد، حافظه‌ی خوبی داشته باشد، بتواند شعر یاد بگیرد؛ البته روح هم داشته باشد. یک انسانی با داشتن حافظه‌ی خوب و صدای خوش، می‌تواند بشود یک مداح. به نظر ما این کافی نیست. شما به مداح به چشم یک معلم نگاه کنید که می‌خواهد چیزی را به مستمع خود تعلیم بدهد. همه‌ی شماها این صلاحیت را دارید. هیچ کس را از این دایره نباید بیرون کرد. هر که شوق این کار را دارد، بسم‌الله، خیلی خوب است؛ اما صلاحیتش را در خودش به وجود بیاورد.", ParentId = 15, Date = "۱۳۸۹/۳/۱۳"},
                        new RahnemoodContent() { Id = 93, Title = "توجه به شیوه پیشکسوت‌ها", Content = "به جوان‌ها توصیه می‌کنم شیوه‌های پیشکسوت‌ها را به‌کلی کنار نگذارند؛ دست نکشند.", ParentId = 15, Date = "۱۳۸۶/۴/۱۴"},
                        new RahnemoodContent() { Id = 94, Title = "نوآوری در امتداد شیوه گذشتگان", Content = "من با نوآوری موافقم؛ نوآوری هیچ اشکالی ندارد؛ اما اگر بخواهید در این نوآوری کمال پیدا کنید، بایستی این نوآوری در امتداد شیوه‌ی گذشتگان باشد. «العلی محظوره الّا علی من بنی فوق بناء السّلفی». یک طبقه ساخته‌اند، شما روی آن طبقه یک طبقه بسازید؛ دیگری بیاید روی آن طبقه‌ی شما یک طبقه بسازد؛ آن وقت بناء می‌شود مرتفع.", ParentId = 15, Date = "۱۳۸۶/۴/۱۴"},
                        new RahnemoodContent() { Id = 95, Title = "اضافه کردن به شیوه پیشکسوت‌ها", Content = "محسّنات اساتید، پیشکسوت‌ها و کسانی را که در این کار از شما یک پیراهن بیشتر پاره کرده‌اند، یاد بگیرید و چیزی بر آن اضافه کنید. شیوه‌های جدید، این‌جوری درست بشود، خوب است.", ParentId = 15, Date = "۱۳۸۶/۴/۱۴"},
                        new RahnemoodContent() { Id = 96, Title = "پر کردن جای خالی گذشتگان", Content = "در بین شما عزیزان بحمدالله هم پیشکسوت‌ها هستند، هم جوان‌ها هستند، استعدادهای خوبی هم وجود دارد. در میان شما، گل‌های پرطراوتِ نورسی من مشاهده می‌کنم، که توانسته‌اید خوب وسط میدان بیایید و جای خالی گذشتگان را نه فقط پر کنید، بلکه برتر و بهتر از آنها – ما خیلی از گذشتگان را هم دیدیم – حرکت کنید.", ParentId = 15, Date = "۱۳۹۲/۲/۱۱"},
                    };
                    break;

                // This is the last category. Its Ids 97 to 103 end the numbering, which gives 102
                // items in total across the 16 cases.
                case 16:
                    content = new List<RahnemoodContent>()
                    {
                        new RahnemoodContent() { Id = 97, Title = "پرهیز از خطا در خواندن و گفتن", Content = "اگر ما خطایی انجام دهیم، خطای ما مثل خطای مردمِ عادی نیست؛ سنگین‌تر و سخت‌تر است. اگر ما خدای نکرده کسی را به وادی ضلالت و گمراهی انداختیم، با عمل مشابهِ دیگری تفاوت دارد. مداح‌ها بدانند چه می‌خوانند و چه می‌گویند.", ParentId = 16, Date = "۱۳۸۴/۵/۵"},
                        new RahnemoodContent() { Id = 98, Title = "ابتذال", Content = "امروز هم پول می‌دهند و می‌گویند به ابتذال بکشید و اسلام را قدح کنید و اهل‌بیت را مورد مذمت قرار بدهید و شیعه را خراب کنید.", ParentId = 16, Date = "۱۳۶۸/۱۰/۲۸"},
                        new RahnemoodContent() { Id = 99, Title = "استفاده از مدح‌های نابجا", Content = "مبادا پانصد نفر، هزار نفر، گاهی ده هزار نفر در جلسه‌ای جمع شوند و یک ساعت برای آنها نغمه‌سرایی شود؛ اما چیزی به آنها داده نشود.", ParentId = 16, Date = "۱۳۸۰/۶/۱۸"},
                        new RahnemoodContent() { Id = 100, Title = "استفاده از مدح های نابجا", Content = "گاهی کلمات مدح‌آمیزی از ائمّه علیهم‌السلام پشت سر هم می‌آوریم که نه درست مستمع به عمق این کلمات می‌رسد، نه با فهمیدن آن کلمات چیزی بر معرفت او اضافه می‌شود. اینها ارزش چندانی ندارد.", ParentId = 16, Date = "۱۳۸۰/۶/۱۸"},
                        new RahnemoodContent() { Id = 101, Title = String.Empty, Content = "چیز دیگری که بنده در بعضی از خوانندگان جلسات مداحی اطلاع پیدا کردم، استفاده‌ی از مدح‌ها و تمجیدهای بی‌معناست، که گاهی هم مضر است.", ParentId = 16, Date = "۱۳۸۰/۶/۱۸"},
                        new RahnemoodContent() { Id = 102, Title = "استفاده از تعبیرات سبک:", Content = "از برخی تعبیرات درباره ائمه علیهم‌السلام نباید استفاده کرد، اینها سبک است.", ParentId = 16, Date = "۱۳۸۰/۶/۱۸"},
                        new RahnemoodContent() { Id = 103, Title = "تقلید نابجا", Content = "چنانچه مداح و خواننده ما و ستایش‌گر اهل‌بیت علیهم‌السلام از کسانی که خودشان غرق در حیرت و بدبختی‌اند – وادی هنری غرب، به‌خصوص هنر موسیقی‌شان که به ابتذال کشانده شده – و در وادی حیرت و سردرگمی شیطانی و نه حیرت رحمانی هستند، این کار شریف و پاکیزه و مقدس را الگوگیری کرد، این کار ناسزاوار است؛ کار ناشایستی است.", ParentId = 16, Date = "۱۳۸۷/۴/۴"},
                    };
                    break;
            }

            // AsEnumerable returns the same list typed as IEnumerable. It is wrapped in a
            // completed task, as GetRahnemoodTitles does.
            return Task.FromResult(content.AsEnumerable());
        }

        /// <summary>
        /// Deletes the Download row with this primary key from the user file without waiting for
        /// initialization. The count that DeleteAsync reports is discarded, so true is returned
        /// whether or not a row existed; a failing delete throws instead of returning false.
        /// </summary>
        public async Task<bool> RemoveDownlaodAsync(int id)
        {
            await _usrConnection.DeleteAsync<Download>(id).ConfigureAwait(continueOnCapturedContext: false);
            return true;
        }
        #endregion

        /// <summary>
        /// Builds a fixed list of six entries, Ids 2 to 7, in memory on each call and returns it as
        /// a completed task. No database is involved.
        /// </summary>
        public Task<IEnumerable<Creator>> GetCreatorsAsync()
        {
            var creators = new List<Creator>()
            {
                new Creator() { Id= 2, Title = "مدیرعامل", Name = "فرد نمونه یک" },
                new Creator() { Id= 3, Title = "مدیر اجرایی", Name = "فرد نمونه دو" },
                new Creator() { Id= 4, Title = "تأمین محتوا", Name = "فرد نمونه سه، فرد نمونه چهار، فرد نمونه پنج" },
                new Creator() { Id= 5, Title = "طراحی و برنامه نویسی", Name = "فرد نمونه شش" },
                new Creator() { Id= 6, Title = "طراحی لوگو", Name = "فرد نمونه هفت" },
                new Creator() { Id= 7, Title = "روابط عمومی", Name = "فرد نمونه هشت"}
            };

            return Task.FromResult(creators.AsEnumerable());
        }

        #region Database initialization and helpers

        /// <summary>
        /// Implemented per platform to make sure the named file is present where the connection
        /// factory will open it. It runs on a pool thread inside EnsureInitialized, where its bool
        /// result is ignored, so only a thrown exception stops initialization.
        /// </summary>
        protected abstract bool EnsureDbExtractedToDisk(string fileName);

        /// <summary>
        /// Returns one shared task that completes once both connections are open and their tables
        /// exist. The first caller creates the TaskCompletionSource under the lock and starts the
        /// work; every other caller, whether concurrent or later, gets that same task back, so the
        /// setup runs at most once per instance. A failure stays stored in the task and is handed
        /// to all later callers, because nothing resets _initTcs.
        /// </summary>
        private Task<bool> EnsureInitialized()
        {
            // Without the lock, two first callers could both see null and start two extractions
            // and two sets of connections.
            lock (_lock)
            {
                //first check
                if (_initTcs != null)
                    return _initTcs.Task;

                // Created before the work starts, so a second caller entering the lock right after
                // this one already finds it and waits on the same task.
                _initTcs = new TaskCompletionSource<bool>();

                // Extraction runs on the thread pool, so this method returns without waiting for
                // the file work. The continuation reports the outcome through _initTcs, which is
                // the only thing callers observe; the task that ContinueWith returns is not kept.
                Task.Run(() => { EnsureDbExtractedToDisk(_dbFileName); })
                    .ContinueWith(async t =>
                    {
                        // t.Exception is an AggregateException. A caller awaiting _initTcs.Task
                        // therefore receives that AggregateException itself, not the exception
                        // EnsureDbExtractedToDisk threw.
                        if (t.IsFaulted)
                        {
                            _initTcs.TrySetException(t.Exception);
                            return;
                        }
                        // Cancellation of the extraction task is passed on as a cancelled init
                        // task, so awaiting callers get a cancellation exception.
                        if (t.IsCanceled)
                        {
                            _initTcs.TrySetCanceled();
                            return;
                        }

                        try
                        {
                            // Opened only after extraction succeeded, so the factory sees the
                            // extracted file. CreateTableAsync then makes the Madah table only if
                            // it is missing, which keeps the existing rows of a shipped file.
                            _connection = ConnectionFactory.GetAsyncConnection(_dbFileName);
                            await _connection.CreateTableAsync<Madah>();

                            // The user file gets its three tables. The result is set only after
                            // all four CreateTableAsync calls finish, so no caller proceeds while
                            // tables are still being created.
                            _usrConnection = ConnectionFactory.GetAsyncConnection(_userDbFileName);
                            await _usrConnection.CreateTableAsync<Download>();
                            await _usrConnection.CreateTableAsync<ViewHistory>();
                            await _usrConnection.CreateTableAsync<Favorite>();

                            // From here on, every await on EnsureInitialized completes
                            // immediately, and both connection fields are non-null.
                            _initTcs.TrySetResult(true);
                        }
                        catch (Exception exception)
                        {
                            // A database that cannot be opened or set up fails every caller.
                            _initTcs.TrySetException(exception);
                        }
                    });

                // May be returned while the work is still running. Callers await it to learn the
                // outcome.
                return _initTcs.Task;
            }
        }

        /// <summary>
        /// Updates each given Madah row in the content file by primary key, without waiting for
        /// initialization. Rows that are not already in the table are not inserted, and
        /// _madahanCache is left unchanged. Unlike most methods here, it awaits without
        /// ConfigureAwait(false), so it resumes on the caller's context.
        /// </summary>
        public async Task UpdateMadahanAsync(IEnumerable<Madah> madahan)
        {
            await _connection.UpdateAllAsync(madahan);
        }

        /// <summary>
        /// The single-row form of UpdateMadahanAsync, with the same rules: no initialization wait,
        /// match by primary key, and no effect on the cache.
        /// </summary>
        public async Task UpdateMadahAsync(Madah madah)
        {
            await _connection.UpdateAsync(madah);
        }
        
        
        #endregion

        #region View History
        
        /// <summary>
        /// Inserts the view record into the user file or replaces a conflicting one. None of the
        /// view-history methods wait for initialization, so _usrConnection must already be set by
        /// an earlier initialized call.
        /// </summary>
        public async Task InsertOrUpdateViewHistoryAsync(ViewHistory mediaView)
        {
            await _usrConnection.InsertOrReplaceAsync(mediaView).ConfigureAwait(continueOnCapturedContext: false);
        }

        /// <summary>
        /// Returns the task from GetAsync directly, without an async wrapper. GetAsync looks the
        /// row up by primary key and faults when no row has that key, so callers get an exception,
        /// not null, for content never viewed; compare GetFavorite, which maps that case to null.
        /// </summary>
        public Task<ViewHistory> GetViewingHistoryById(int contentId)
        {
            return _usrConnection.GetAsync<ViewHistory>(contentId);
        }

        /// <summary>
        /// Reads the whole ViewHistory table. AsEnumerable keeps the same list object.
        /// </summary>
        public async Task<IEnumerable<ViewHistory>> GetAllViewingHistoryItems()
        {
            return (
                await _usrConnection.Table<ViewHistory>().ToListAsync().ConfigureAwait(false)).AsEnumerable();
        }

        /// <summary>
        /// Empties the ViewHistory table in one call. The other tables are left untouched.
        /// </summary>
        public async Task RemoveAllViewingHistoryItemsAsync()
        {
            await _usrConnection.DeleteAllAsync<ViewHistory>().ConfigureAwait(continueOnCapturedContext: false);
        }

        /// <summary>
        /// Deletes one row per key, awaiting each delete before the next, so keys are removed in
        /// the sequence's order and an empty sequence does nothing. No transaction wraps the loop:
        /// if one delete throws, rows removed before it stay removed and the later keys are not
        /// processed.
        /// </summary>
        public async Task RemoveViewingHistoryItems(IEnumerable<int> pks)
        {
            foreach (var item in pks)
            {
                await _usrConnection.DeleteAsync<ViewHistory>(item).ConfigureAwait(continueOnCapturedContext: false);
            }
        }

        #endregion
        
        #region Favorite

        /// <summary>
        /// Waits for initialization, writes the favorite, and only after the insert completes
        /// publishes an Insert message. InsertAsync is a plain insert, so a favorite whose primary
        /// key already exists fails with a constraint error; because that exception propagates, no
        /// message is sent.
        /// </summary>
        public async Task InsertToFavoritesAsync(Favorite toAdd)
        {
            await EnsureInitialized().ConfigureAwait(continueOnCapturedContext: false);

            await _usrConnection.InsertAsync(toAdd).ConfigureAwait(continueOnCapturedContext: false);

            // Published only after the awaited insert returns, so a subscriber that reads
            // favorites in response already finds the new row.
            PublishEntityChanged(toAdd, DbActions.Insert);
        }

        /// <summary>
        /// Follows the same order as insertion: delete by the object's primary key, then publish
        /// Remove.
        /// </summary>
        public async Task RemoveFromFavoritesAsync(Favorite favorite)
        {
            await EnsureInitialized().ConfigureAwait(continueOnCapturedContext: false);

            await _usrConnection.DeleteAsync(favorite).ConfigureAwait(continueOnCapturedContext: false);

            // The message is sent even if no row matched, because the count that DeleteAsync
            // reports is not checked.
            PublishEntityChanged(favorite, DbActions.Remove);

        }

        /// <summary>
        /// Looks up a favorite by primary key and turns any exception into null. A missing row, an
        /// unassigned _usrConnection and a database error therefore all look the same to the
        /// caller: not a favorite.
        /// </summary>
        public async Task<Favorite> GetFavorite(int contentId)
        {
            try
            {
                return await _usrConnection.GetAsync<Favorite>(contentId).ConfigureAwait(continueOnCapturedContext: false);
            }
            catch (Exception)
            {
                return null;
            }

        }

        /// <summary>
        /// Reads all favorites without waiting for initialization. The list from the query is
        /// returned as it is.
        /// </summary>
        public async Task<IEnumerable<Favorite>> GetAllFavoritesAsync()
        {
            return (await _usrConnection.Table<Favorite>().ToListAsync().ConfigureAwait(false));
            
        }

        #endregion

        /// <summary>
        /// Wraps the entity and action in an EntitiyChangedMessage typed by TEntity, with this
        /// service as sender, and publishes it through the messenger resolved at call time.
        /// Subscribers must listen for the closed generic type, for example
        /// EntitiyChangedMessage&lt;Favorite&gt; for the two favorite methods. Because callers
        /// reach here after ConfigureAwait(false), publishing may run on a pool thread rather than
        /// the UI thread.
        /// </summary>
        private void PublishEntityChanged<TEntity>(TEntity Entity, DbActions action)
        {
            Messenger.Publish(
                new EntitiyChangedMessage<TEntity>(this, Entity, action)
                );
        }
    };
}
