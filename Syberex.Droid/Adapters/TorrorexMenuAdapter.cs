/*
 * Renders a menu of header and title rows: GetItemViewType returns 0 for items whose IsHeader is
 * true and 1 otherwise, and InflateViewForHolder picks the matching layout. On devices below
 * Lollipop, title rows get their icon tinted grey after inflation. Each view holder gets its own
 * binding context and forwards item clicks and long clicks to the adapter's commands.
 */
using Android.OS;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using MvvmCross.Binding.Droid.BindingContext;
using MvvmCross.Binding.ExtensionMethods;
using MvvmCross.Droid.Support.V7.RecyclerView;
using Android.Graphics;

namespace Syberex.Droid.Adapters
{
    public class TorrorexMenuAdapter : MvxRecyclerAdapter
    {
        public TorrorexMenuAdapter(IMvxAndroidBindingContext bindingContext) : base(bindingContext)
        {
        }

        protected override View InflateViewForHolder(ViewGroup parent, int viewType, IMvxAndroidBindingContext bindingContext)
        {
            int layoutId = -1;
            if (viewType == 0)
            {
                layoutId = Resource.Layout.ListItem_MenuHeader;
            }
            else
            {
                layoutId = Resource.Layout.ListItem_MenuTitle;
            }
            
            View v = bindingContext.BindingInflate(layoutId, parent, false);
            // Only type 1 rows are tinted; a missing icon view or drawable is skipped by the null
            // checks.
            if (viewType == 1 && Build.VERSION.SdkInt < BuildVersionCodes.Lollipop)
            {
                ImageView icon = v.FindViewById<ImageView>(Resource.Id.MenuIcon);
                icon?.Drawable?.SetColorFilter(Color.ParseColor("#727272"), PorterDuff.Mode.SrcIn);
            }
            
            return v;
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            // A fresh binding context for each holder, built from the parent's context and the
            // adapter's shared inflater holder.
            var bindingContext = new MvxAndroidBindingContext(parent.Context, BindingContext.LayoutInflaterHolder);
            return new MvxRecyclerViewHolder(InflateViewForHolder(parent, viewType, bindingContext), bindingContext)
            {
                Click = ItemClick,
                LongClick = ItemLongClick
            };
        }

        public override int GetItemViewType(int position)
        {
            // Every item is read as a MenuItem to reach its IsHeader flag.
            if ((ItemsSource.ElementAt(position) as Syberex.Core.ViewModels.MenuItem).IsHeader)
            {
                return 0;
            }
            return 1;
        }
    }
}
