// The example start: launches the app's launcher activity on the device stand-in as Android's
// launcher does, shows the screen in front as text (each view's id, text and list items) and
// carries out a person's input: tap a view or a list item, type into a field, choose a menu item,
// scroll a list, go back.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Android.App;
using Android.Support.V7.App;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;

namespace Zakeran.Host
{
    /// <summary>
    /// Drives the app from outside. Start launches it and waits for it, Do runs one command on the
    /// main thread and then settles, and Screen renders the screen in front as text. Two counters
    /// stop toasts and external intents from being printed again by a later Screen call.
    /// </summary>
    public class Launcher
    {
        /// <summary>
        /// Number of entries in ActivityThread.Toasts that earlier Screen calls have already
        /// printed; only later entries are shown.
        /// </summary>
        private int _toastsShown;
        /// <summary>
        /// Does the same for ActivityThread.ExternalIntents. Notifications have no counter and are
        /// listed in full on every call.
        /// </summary>
        private int _intentsShown;

        /// <summary>Installs the app from this program's folder and taps its icon; once installed, taps the icon again.</summary>
        public void Start()
        {
            // A null app assembly means nothing has been launched yet, so the first Start installs
            // from the base directory. Later calls start the main launcher activity again with an
            // intent on the main thread.
            if (ActivityThread.AppAssembly == null)
                Instrumentation.Launch(typeof(Syberex.Droid.Setup).Assembly, AppContext.BaseDirectory);
            else
                Instrumentation.RunOnMainSync(() => Application.Context.StartActivity(new Android.Content.Intent(Application.Context, ActivityThread.MainLauncher)));
            // The splash screen stays until the app's setup, away from the main thread, has started the app.
            for (var i = 0; i < 300 && (ActivityThread.TopActivity == null || ActivityThread.TopActivity.GetType() == ActivityThread.MainLauncher); i++)
                System.Threading.Thread.Sleep(100);
            // The wait loop gives up after 300 rounds of 100 ms, about 30 seconds, and then
            // settles on whatever screen is shown.
            Settle();
        }

        /// <summary>Waits until the app has nothing left to do on its main thread for a moment.</summary>
        public void Settle(int quietMillis = 400) => Instrumentation.WaitForIdleSync(quietMillis, 20000);

        /// <summary>
        /// Views without a positive id have no name, so neither Write nor Find can address them.
        /// The resource table turns an id into its entry name, so Resource.Id.recyclerView prints
        /// as recyclerView.
        /// </summary>
        private static string Name(View view)
            => view.Id > 0 ? ActivityThread.Resources.GetResourceEntryName(view.Id, "id") : null;

        /// <summary>The screen in front: the top activity's title and views, then any dialog, new toasts and intents.</summary>
        public string Screen()
        {
            // The builder is filled on the main thread, where the views are read, and is read back
            // here after RunOnMainSync returns.
            var text = new StringBuilder();
            Instrumentation.RunOnMainSync(() =>
            {
                var activity = ActivityThread.TopActivity;
                if (activity == null)
                {
                    text.AppendLine("(the app is closed)");
                    return;
                }
                // The support action bar's title comes first and the window title is the fallback,
                // so AppCompat screens show their toolbar text.
                var title = (activity as AppCompatActivity)?.SupportActionBar?.Title ?? activity.Title;
                text.AppendLine($"== {activity.GetType().Name}{(string.IsNullOrEmpty(title) ? "" : ": " + title)}");
                Write(activity.Window.DecorView, text, 0);
                var menu = activity.OptionsMenu;
                // Lists only visible items, each with its id name, which is the word that "menu
                // <id>" matches.
                if (menu != null && menu.Size() > 0)
                    text.AppendLine("menu: " + string.Join(", ", Enumerable.Range(0, menu.Size()).Select(i => menu.GetItem(i))
                        .Where(i => i.IsVisible).Select(i => $"[{ActivityThread.Resources.GetResourceEntryName(i.ItemId, "id")}] {i.TitleFormatted}")));
                // Every shown dialog is printed after the activity, with its content indented one
                // level.
                foreach (var dialog in ActivityThread.ShownDialogs)
                {
                    text.AppendLine("== dialog");
                    if (dialog.ContentView != null)
                        Write(dialog.ContentView, text, 1);
                }
                // The lock covers both the read and the count update, so a toast added between
                // them is neither lost nor printed twice.
                lock (ActivityThread.Toasts)
                {
                    foreach (var toast in ActivityThread.Toasts.Skip(_toastsShown))
                        text.AppendLine("toast: " + toast);
                    _toastsShown = ActivityThread.Toasts.Count;
                }
                lock (ActivityThread.Notifications)
                    foreach (var notification in ActivityThread.Notifications)
                        text.AppendLine($"notification: {notification.ContentTitle}: {notification.ContentText}");
                foreach (var intent in ActivityThread.ExternalIntents.Skip(_intentsShown))
                    text.AppendLine($"opened outside the app: {intent.Action} {intent.Data}");
                _intentsShown = ActivityThread.ExternalIntents.Count;
            });
            // Exceptions that reached the looper unhandled are drained after the main-thread
            // block, and each one is reported once.
            while (Android.OS.Looper.UnhandledExceptions.TryDequeue(out var error))
                text.AppendLine("app error: " + error.GetType().Name + ": " + error.Message);
            return text.ToString();
        }

        /// <summary>
        /// Writes a view and its shown descendants at two spaces per level. Any view that is not
        /// Visible drops out together with its whole subtree.
        /// </summary>
        private static void Write(View view, StringBuilder text, int depth)
        {
            if (view.Visibility != ViewStates.Visible)
                return;
            var name = Name(view);
            var line = new List<string>();
            if (name != null)
                line.Add($"[{name}]");
            // Order matters: EditText and CompoundButton derive from TextView, so they are matched
            // before the general text case. A TextView with empty text matches no case and adds no
            // text.
            switch (view)
            {
                case EditText edit:
                    line.Add($"field \"{edit.Text}\"" + (string.IsNullOrEmpty(edit.Hint) ? "" : $" ({edit.Hint})"));
                    break;
                case CompoundButton check:
                    line.Add($"{(check.Checked ? "on" : "off")} {check.Text}");
                    break;
                case TextView label when !string.IsNullOrEmpty(label.Text):
                    // Keeps multi-line text on one line, printing each newline as " / ".
                    line.Add(label.Text.Trim().Replace("\n", " / "));
                    break;
                case ProgressBar progress:
                    line.Add(progress.Indeterminate ? "(busy)" : $"({progress.Progress}/{progress.Max})");
                    break;
                case ImageView image:
                    if (!string.IsNullOrEmpty(view.ContentDescription))
                        line.Add($"({view.ContentDescription})");
                    if (image.DrawableName != null)
                        line.Add($"<{Path.GetFileName(image.DrawableName)}>");
                    break;
            }
            if (!view.Enabled)
                line.Add("(disabled)");
            if (view.Selected && !(view is TextView))
                line.Add("(selected)");
            // A view with no id, text or state prints nothing, but its children are still written
            // one level deeper.
            if (line.Count > 0)
                text.AppendLine(new string(' ', depth * 2) + string.Join(" ", line));
            // A list prints one line per child, numbered from 0 in child order, which is the same
            // index that Run passes to GetChildAt. Its children are not walked again below.
            if (view is RecyclerView || view is ListView)
            {
                var items = ((ViewGroup)view).Children;
                for (var i = 0; i < items.Count; i++)
                {
                    var item = new StringBuilder();
                    Write(items[i], item, 0);
                    // The item's lines are trimmed and joined, so an item that writes "[title]
                    // Foo" and "[sub] Bar" prints as "#0 [title] Foo | [sub] Bar".
                    text.AppendLine(new string(' ', depth * 2 + 2) + $"#{i} " + string.Join(" | ", item.ToString().Split('\n').Select(l => l.Trim()).Where(l => l.Length > 0)));
                }
                return;
            }
            if (view is ViewGroup group)
                foreach (var child in group.Children)
                    Write(child, text, depth + 1);
        }

        /// <summary>
        /// Walks depth-first, parent before children, lazily, and skips any view that is not
        /// Visible along with its subtree.
        /// </summary>
        private static IEnumerable<View> Shown(View view)
        {
            if (view.Visibility != ViewStates.Visible)
                yield break;
            yield return view;
            if (view is ViewGroup group)
                foreach (var child in group.Children.SelectMany(Shown))
                    yield return child;
        }

        /// <summary>The view shown with this id, in the dialog in front if there is one (it takes all touches);
        /// "outer/inner" names one inside another.</summary>
        private static View Find(string name)
        {
            // When any dialog is shown, only the last one is searched, so views in the activity
            // behind it are never found.
            var dialog = ActivityThread.ShownDialogs.LastOrDefault();
            var views = Shown(dialog != null ? dialog.ContentView : ActivityThread.TopActivity.Window.DecorView);
            View found = null;
            // For "list/title", Find takes the first shown view named list, then the first shown
            // view named title inside it. Skip(1) drops the outer view itself, so a descendant
            // with the same name can be found.
            foreach (var part in name.Split('/'))
            {
                found = views.FirstOrDefault(v => Name(v) == part) ?? throw new ArgumentException($"no view [{name}] on the screen");
                views = Shown(found).Skip(1);
            }
            return found;
        }

        /// <summary>Carries out one line of input and returns the screen after it.</summary>
        public string Do(string line)
        {
            // Splits into at most three words, so the third keeps the rest of the line with its
            // spaces: "type query hello world" gives "type", "query" and "hello world".
            var words = line.Trim().Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0)
                return Screen();
            try
            {
                // Any exception from the command returns only its message, with no settle and no
                // screen after it.
                Instrumentation.RunOnMainSync(() => Run(words));
            }
            catch (Exception ex)
            {
                return ex.Message + Environment.NewLine;
            }
            Settle();
            return Screen();
        }

        private static void Run(string[] words)
        {
            // Every command needs an activity in front, even "back".
            var activity = ActivityThread.TopActivity ?? throw new InvalidOperationException("the app is closed");
            switch (words[0])
            {
                // With two words, "tap" clicks the named view itself; with a third, that word is a
                // child index inside the view.
                case "tap" when words.Length == 2:
                    Find(words[1]).PerformClick();
                    break;
                case "tap":
                case "hold":
                    // The named view must be a ViewGroup. A non-numeric index makes int.Parse
                    // throw, and "hold" without an index runs past the end of words; Do reports
                    // each of these as its message.
                    var item = ((ViewGroup)Find(words[1])).GetChildAt(int.Parse(words[2])) ?? throw new ArgumentException("no such item");
                    if (words[0] == "tap") item.PerformClick(); else item.PerformLongClick();
                    break;
                case "type":
                    var field = Find(words[1]);
                    // A SearchView gets its query without submitting it. Any other field must be a
                    // TextView. Leaving out the text clears the field.
                    if (field is SearchView search)
                        search.SetQuery(words.Length > 2 ? words[2] : string.Empty, false);
                    else
                        ((TextView)field).Text = words.Length > 2 ? words[2] : string.Empty;
                    break;
                case "search":
                    var menu = activity.OptionsMenu;
                    // Uses the first menu item whose action view is a SearchView. The words after
                    // "search" are rejoined with single spaces and set as its query without
                    // submitting it.
                    var action = Enumerable.Range(0, menu?.Size() ?? 0).Select(i => menu.GetItem(i)).FirstOrDefault(i => i.ActionView is SearchView)
                                 ?? throw new ArgumentException("no search on this screen");
                    ((SearchView)action.ActionView).SetQuery(words.Length > 1 ? string.Join(" ", words.Skip(1)) : string.Empty, false);
                    break;
                case "menu":
                    var chosen = Enumerable.Range(0, activity.OptionsMenu?.Size() ?? 0).Select(i => activity.OptionsMenu.GetItem(i))
                        .FirstOrDefault(i => ActivityThread.Resources.GetResourceEntryName(i.ItemId, "id") == words[1]) ?? throw new ArgumentException("no such menu item");
                    activity.PerformOptionsItemSelected(chosen);
                    break;
                case "home":
                    // A bare item carrying only the Home id follows the same route as a toolbar
                    // home tap, which MainActivity turns into opening its drawer.
                    activity.PerformOptionsItemSelected(new MenuItem { ItemId = Android.Resource.Id.Home });
                    break;
                case "scroll":
                    var list = (RecyclerView)Find(words[1]);
                    // Asks for adapter position ChildCount - 1; with 10 children attached, that is
                    // position 9.
                    list.ScrollToPosition(list.ChildCount - 1);
                    break;
                case "back":
                    Instrumentation.PressBack();
                    break;
                default:
                    // The usage text also lists wait and quit, which Program handles itself before
                    // Do is ever called.
                    throw new ArgumentException("commands (<id> may be outer/inner): tap <id> [item], hold <id> <item>, type <id> <text>, search <text>, menu <id>, home, scroll <id>, back, wait <seconds>, quit");
            }
        }
    }
}
