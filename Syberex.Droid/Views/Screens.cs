/*
 * Activities for the app's screens. Each one names its layout through GetContentResourceId.
 * Screens that hold the player derive from PlayerOwnerView, so their view models follow resume,
 * pause and stop; the others derive from CompatActivityBase directly. The two content lists, a
 * performer's contents and the search results, report their last visible position to the view
 * model through ContentsList. First-visit work runs only when OnCreate receives no saved state, so
 * re-creating an activity from saved state does not repeat it.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Support.V4.Widget;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using MvvmCross.Binding.Droid.BindingContext;
using MvvmCross.Binding.Droid.Views;
using MvvmCross.Droid.Support.V7.RecyclerView;
using Syberex.Core.ViewModels;
using Syberex.Droid.Adapters;

namespace Syberex.Droid.Views
{
    /// <summary>The main screen: the madahan in its content frame and the main menu in its side drawer.</summary>
    [Activity(Label = "@string/app_name", ScreenOrientation = ScreenOrientation.Portrait)]
    public class MainActivity : PlayerOwnerView<MainViewModel>, INavMenuOwner
    {
        protected override int GetContentResourceId() => Resource.Layout.page_main;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            // Runs on every creation, with or without saved state, unlike the first-visit call
            // below it.
            ViewModel.ShowMainMenu();
            if (bundle == null)
                ViewModel.OnFirstNavitationTo();
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            if (item.ItemId == Android.Resource.Id.Home)
            {
                // The toolbar's home button opens the drawer at its start edge. Any other item
                // goes to the base handler.
                DrawerLayout.OpenDrawer(GravityCompat.Start);
                return true;
            }
            return base.OnOptionsItemSelected(item);
        }

        /// <summary>
        /// Lets anything that holds this screen as an INavMenuOwner close the drawer.
        /// </summary>
        public void CloseMenu() => DrawerLayout.CloseDrawers();
    }

    /// <summary>A performer's contents, filtered by subject, more of them as the list scrolls to its end.</summary>
    [Activity(Label = "", ScreenOrientation = ScreenOrientation.Portrait)]
    public class MadahActivity : PlayerOwnerView<MadahViewModel>
    {
        protected override int GetContentResourceId() => Resource.Layout.page_madah;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            var subjects = FindViewById<MvxListView>(Resource.Id.subjects);
            // Both adapters receive the activity's binding context, cast to the Android form that
            // their constructors take.
            subjects.Adapter = new SubjectsAdapter(this, (IMvxAndroidBindingContext)BindingContext) { ItemTemplateId = Resource.Layout.item_spinner_subjects };
            var list = FindViewById<MvxRecyclerView>(Resource.Id.recyclerView);
            list.Adapter = new MadahAdapter((IMvxAndroidBindingContext)BindingContext);
            // ContentsList casts the list's layout manager to LinearLayoutManager. The layout must
            // therefore already give this list a linear manager, or a subclass such as a grid, or
            // the cast throws.
            ContentsList.FollowLastVisibleItem(list, position => ViewModel.LastVisibleItem = position);
            // The search button only notifies the view model; the search itself starts there.
            FindViewById<Button>(Resource.Id.btn_search).Click += (s, e) => ViewModel.OnDoSearchCalled();
        }
    }

    /// <summary>Search in the contents: more results as the list scrolls to its end.</summary>
    [Activity(Label = "جستجو", ScreenOrientation = ScreenOrientation.Portrait)]
    public class ContentSearchActivity : PlayerOwnerView<ContentSearchViewModel>
    {
        protected override int GetContentResourceId() => Resource.Layout.page_contents_search;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            ContentsList.FollowLastVisibleItem(FindViewById<MvxRecyclerView>(Resource.Id.recyclerView), position => ViewModel.LastVisibleItem = position);
        }
    }

    /// <summary>
    /// A layout-only screen whose view model still hears resume, pause and stop through
    /// PlayerOwnerView.
    /// </summary>
    [Activity(Label = "تاریخچه مشاهدات", ScreenOrientation = ScreenOrientation.Portrait)]
    public class ViewingHistoryActivity : PlayerOwnerView<ViewingHistoryViewModel>
    {
        protected override int GetContentResourceId() => Resource.Layout.page_history_viewing;
    }

    /// <summary>
    /// Has no player, so it derives from CompatActivityBase directly. Its first-visit call runs
    /// only when there is no saved state.
    /// </summary>
    [Activity(Label = "کسب امتیاز", ScreenOrientation = ScreenOrientation.Portrait)]
    public class ScoreActivity : CompatActivityBase<ScoreViewModel>
    {
        protected override int GetContentResourceId() => Resource.Layout.page_score;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            if (bundle == null)
                ViewModel.OnFirstNavigationTo();
        }
    }

    [Activity(Label = "سخن مدیر عامل", ScreenOrientation = ScreenOrientation.Portrait)]
    public class ManagerActivity : CompatActivityBase<ManagerViewModel>
    {
        protected override int GetContentResourceId() => Resource.Layout.page_manager;
    }

    [Activity(Label = "رهنمودها", ScreenOrientation = ScreenOrientation.Portrait)]
    public class RahnemoodActivity : CompatActivityBase<RahnemoodViewModel>
    {
        protected override int GetContentResourceId() => Resource.Layout.page_rahnemood;
    }

    [Activity(Label = "", ScreenOrientation = ScreenOrientation.Portrait)]
    public class RahnemoodContentActivity : CompatActivityBase<RahnemoodContentViewModel>
    {
        protected override int GetContentResourceId() => Resource.Layout.page_rahnemood_content;
    }

    internal static class ContentsList
    {
        /// <summary>Tells the view model the last item in view after each scroll, so it can load more.</summary>
        public static void FollowLastVisibleItem(MvxRecyclerView list, System.Action<int> lastVisibleItem)
        {
            // Each call adds another listener, so following the same list twice would report every
            // change twice.
            var listener = new EndlessRecyclerScrollListener((LinearLayoutManager)list.GetLayoutManager());
            listener.OnLastVisibleItemChanged += (s, e) => lastVisibleItem(e.Position);
            list.AddOnScrollListener(listener);
        }
    }
}
