// Stand-in for the app's back end, an ASP.NET minimal API on 127.0.0.1 serving the endpoints that
// the app's Refit interfaces declare (content, common, account, reporting, version check) and the
// media and update files, over its own data file (data.json). Requests keep the app's own host
// names (see ModernHttpClient's stand-in); the host is not needed to route them.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;

namespace Zakeran.StandInServer
{
    public class Category { public int Id { get; set; } public string Name { get; set; } public int ParentId { get; set; } }
    public class SubjectRow { public int Id { get; set; } public string Title { get; set; } }
    public class Content
    {
        public int ID { get; set; }
        public int CategoryID { get; set; }
        public int SubjectId { get; set; }
        public string Title { get; set; }
        public string Time { get; set; }
        public string Abstract { get; set; }
        public string Path { get; set; }
        public long CreationDate { get; set; }
        public string MadahName { get; set; }
    }
    public class AppRelease { public int AppId { get; set; } public int VersionCode { get; set; } public string VersionName { get; set; } public string NewFeatures { get; set; } public string DownloadUrl { get; set; } public float FileSize { get; set; } }
    public class Account { public string UserName { get; set; } public string Password { get; set; } public int Score { get; set; } public string MobileNumber { get; set; } }
    public class Device { public int Id { get; set; } public string DeviceId { get; set; } public string Model { get; set; } public string OsVersion { get; set; } public int PlatformId { get; set; } }

    /// <summary>What the server holds: the data file's rows and whatever the app sends it.</summary>
    public class Store
    {
        public List<Category> Categories { get; set; } = new List<Category>();
        public List<SubjectRow> Subjects { get; set; } = new List<SubjectRow>();
        public List<Content> Contents { get; set; } = new List<Content>();
        public List<AppRelease> Apps { get; set; } = new List<AppRelease>();
        public List<Account> Accounts { get; set; } = new List<Account>();
        public List<Device> Devices { get; } = new List<Device>();
        public List<JsonObject> Actions { get; } = new List<JsonObject>();
        /// <summary>Text messages the server has sent: (mobile number, text).</summary>
        public List<Tuple<string, string>> SentSms { get; } = new List<Tuple<string, string>>();
        public Dictionary<string, Tuple<string, string>> PendingCodes { get; } = new Dictionary<string, Tuple<string, string>>();
    }

    public sealed class StandInServer : IAsyncDisposable
    {
        private readonly WebApplication _app;
        private readonly Random _random = new Random();

        private StandInServer(WebApplication app, Store store)
        {
            _app = app;
            Store = store;
        }

        public Store Store { get; }

        public string Address => _app.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>().Addresses.First();

        public static async Task Main(string[] args)
        {
            var server = await StartAsync(args.FirstOrDefault() ?? "http://127.0.0.1:5080");
            Console.WriteLine($"stand-in server listening on {server.Address}");
            await Microsoft.Extensions.Hosting.HostingAbstractionsHostExtensions.WaitForShutdownAsync(server._app);
        }

        public static async Task<StandInServer> StartAsync(string url = "http://127.0.0.1:0", string dataFile = null)
        {
            var builder = WebApplication.CreateBuilder(new WebApplicationOptions { ContentRootPath = AppContext.BaseDirectory });
            builder.Logging.ClearProviders();
            builder.WebHost.UseUrls(url);
            builder.Services.ConfigureHttpJsonOptions(o => o.SerializerOptions.PropertyNamingPolicy = null);
            var app = builder.Build();
            var store = JsonSerializer.Deserialize<Store>(File.ReadAllText(dataFile ?? Path.Combine(AppContext.BaseDirectory, "data.json")),
                new JsonSerializerOptions { PropertyNameCaseInsensitive = true });
            foreach (var content in store.Contents)
                content.MadahName = store.Categories.FirstOrDefault(c => c.Id == content.CategoryID)?.Name;
            var server = new StandInServer(app, store);
            server.Map(app);
            await app.StartAsync();
            return server;
        }

        public async ValueTask DisposeAsync() => await _app.DisposeAsync();

        private static int Int(JsonObject body, string name)
        {
            var node = body.FirstOrDefault(p => string.Equals(p.Key, name, StringComparison.OrdinalIgnoreCase)).Value;
            return node == null ? 0 : node.GetValue<int>();
        }

        private static string Text(JsonObject body, string name)
            => body.FirstOrDefault(p => string.Equals(p.Key, name, StringComparison.OrdinalIgnoreCase)).Value?.ToString();

        private static string Normalise(string text) => (text ?? string.Empty).Replace('ي', 'ی').Replace('ى', 'ی').Replace('ك', 'ک');

        /// <summary>Contents of a performer, or of every performer under the app's root category.</summary>
        private IEnumerable<Content> InCategory(int categoryId, int subjectId)
            => Store.Contents
                .Where(c => c.CategoryID == categoryId || Store.Categories.Any(k => k.Id == c.CategoryID && k.ParentId == categoryId))
                .Where(c => subjectId <= 0 || c.SubjectId == subjectId)
                .OrderByDescending(c => c.CreationDate);

        private Account Authenticate(JsonObject body)
            => Store.Accounts.FirstOrDefault(a => a.UserName == Text(body, "UserName") && a.Password == Text(body, "Password"));

        private void Map(WebApplication app)
        {
            app.MapPost("/MultiMedia/GetContents", (JsonObject body) =>
            {
                int count = Int(body, "Count"), page = Int(body, "PageNumber");
                if (count <= 0 || page <= 0)
                    return Results.Json(new { ErrorCode = 2, Contents = new Content[0] });
                var contents = InCategory(Int(body, "CategoryId"), Int(body, "SubjectId")).Skip((page - 1) * count).Take(count).ToList();
                return Results.Json(new { ErrorCode = 0, Contents = contents });
            });

            Func<JsonObject, IResult> count = body =>
            {
                var date = Text(body, "Date");
                if (date == null)
                    return Results.Json(new { Count = InCategory(Int(body, "CategoryId"), Int(body, "SubjectId")).Count() });
                var since = DateTimeOffset.Parse(date, System.Globalization.CultureInfo.InvariantCulture).ToUnixTimeSeconds();
                return Results.Json(new { Count = InCategory(Int(body, "CategoryId"), 0).Count(c => c.CreationDate > since), errors = (string)null });
            };
            app.MapPost("/Content/GetContentsCount", count);
            app.MapPost("/MultiMedia/GetContentsCount", count);

            Func<JsonObject, IResult> subjects = body =>
            {
                var used = InCategory(Int(body, "CategoryId"), 0).Select(c => c.SubjectId).ToList();
                return Results.Json(new { ErrorCode = 0, Subjects = Store.Subjects.Where(s => used.Contains(s.Id)) });
            };
            app.MapPost("/Content/GetSubjects", subjects);
            app.MapPost("/MultiMedia/GetSubjects", subjects);

            app.MapPost("/MultiMedia/Search", (JsonObject body) =>
            {
                var term = Normalise(Text(body, "Text")).Trim();
                int count = Math.Max(1, Int(body, "Count")), page = Math.Max(1, Int(body, "PageNumber"));
                var found = term.Length == 0
                    ? new List<Content>()
                    : InCategory(Int(body, "CategoryId"), 0).Where(c => Normalise(c.Title).Contains(term)).ToList();
                return Results.Json(new
                {
                    Result = found.Skip((page - 1) * count).Take(count),
                    Token = Text(body, "Token"),
                    PageNumber = page,
                    HasContinuation = found.Count > page * count
                });
            });

            app.MapGet("/general/GetCurrentDateTime", () => Results.Json(new { CurrentDateTime = DateTime.Now }));

            app.MapPost("/account/authenticate", (JsonObject body) => Results.Json(new { StatusCode = Authenticate(body) != null ? 2 : 0 }));

            app.MapPost("/validation/validatePhoneNumber", (JsonObject body) =>
            {
                var account = Authenticate(body);
                var mobile = Text(body, "MobileNumber") ?? string.Empty;
                if (account == null)
                    return Results.Json(new { StatusCode = 0, ActivationCode = (string)null, Errors = new[] { "invalid user name or password" } });
                if (mobile.Length != 11 || !mobile.StartsWith("09") || !mobile.All(char.IsDigit))
                    return Results.Json(new { StatusCode = 0, ActivationCode = (string)null, Errors = new[] { "invalid mobile number" } });
                var code = _random.Next(1000, 10000).ToString();
                lock (Store)
                {
                    Store.PendingCodes[account.UserName] = Tuple.Create(mobile, code);
                    Store.SentSms.Add(Tuple.Create(mobile, "activation code: " + code));
                }
                Console.WriteLine($"[sms to {mobile}] activation code: {code}");
                return Results.Json(new { StatusCode = 1, ActivationCode = code, Errors = new string[0] });
            });

            app.MapPost("/account/UpdatePhoneNumber", (JsonObject body) =>
            {
                var account = Authenticate(body);
                Tuple<string, string> pending;
                if (account == null || !Store.PendingCodes.TryGetValue(account.UserName, out pending) || pending.Item1 != Text(body, "MobileNumber"))
                    return Results.StatusCode(StatusCodes.Status403Forbidden);
                account.MobileNumber = pending.Item1;
                return Results.Json(new { Result = 1 });
            });

            app.MapPost("/account/addscore", (JsonObject body) =>
            {
                var account = Authenticate(body);
                if (account == null)
                    return Results.StatusCode(StatusCodes.Status403Forbidden);
                lock (Store) account.Score += Int(body, "ScoreGift");
                Console.WriteLine($"[score] {account.UserName}: {account.Score}");
                return Results.Json(new { Score = account.Score });
            });

            app.MapPost("/Reports/AddDevice", (Device device) =>
            {
                lock (Store)
                {
                    var known = Store.Devices.FirstOrDefault(d => d.DeviceId == device.DeviceId);
                    if (known == null)
                    {
                        device.Id = Store.Devices.Count + 1;
                        Store.Devices.Add(known = device);
                    }
                    return Results.Json(new { Id = known.Id });
                }
            });

            app.MapPost("/Reports/Actions", (JsonObject body) =>
            {
                lock (Store) Store.Actions.Add(body);
                Console.WriteLine($"[report] {body.ToJsonString()}");
                return Results.Text("OK");
            });

            app.MapPost("/General/CheckVersion", (JsonObject body) =>
            {
                var release = Store.Apps.FirstOrDefault(a => a.AppId == Int(body, "AppId"));
                if (release == null)
                    return Results.NotFound();
                return Results.Json(new
                {
                    IsUpdated = Int(body, "VersionCode") >= release.VersionCode,
                    release.VersionName,
                    release.VersionCode,
                    release.NewFeatures,
                    release.DownloadUrl,
                    release.FileSize
                });
            });

            // Media and update files, by the path the app asks for.
            app.MapGet("/{**path}", (string path) =>
            {
                var content = Store.Contents.FirstOrDefault(c => c.Path.Trim('/') == path);
                if (content != null)
                    return Results.File(SilentMp3(content.Time), "audio/mpeg");
                var release = Store.Apps.FirstOrDefault(a => new Uri(a.DownloadUrl).AbsolutePath.Trim('/') == path);
                if (release != null)
                {
                    // A package of the size the version check announces (in megabytes), named in its first bytes.
                    var package = new byte[(int)(release.FileSize * 1024 * 1024)];
                    System.Text.Encoding.UTF8.GetBytes($"package {release.AppId} version {release.VersionName}").CopyTo(package, 0);
                    return Results.File(package, "application/vnd.android.package-archive");
                }
                return Results.NotFound();
            });
        }

        /// <summary>
        /// An MPEG-1 layer III stream of silent 32 kbit/s, 44.1 kHz mono frames lasting the given
        /// "mm:ss" or "hh:mm:ss".
        /// </summary>
        public static byte[] SilentMp3(string duration)
        {
            var seconds = duration.Split(':').Aggregate(0, (total, part) => total * 60 + int.Parse(part));
            var frames = (int)Math.Ceiling(seconds * 44100 / 1152.0);
            var bytes = new byte[frames * 104];
            for (var i = 0; i < frames; i++)
            {
                bytes[i * 104] = 0xFF;
                bytes[i * 104 + 1] = 0xFB;
                bytes[i * 104 + 2] = 0x10;
                bytes[i * 104 + 3] = 0xC0;
            }
            return bytes;
        }
    }
}
