/*
 * Shows a mixed list in a RecyclerView, where progress placeholders, a no-connection placeholder
 * and ordinary items each get their own layout. GetItemViewType picks a number from the item's
 * model class, and InflateViewForHolder maps that number back to a layout, so the two methods must
 * use matching numbers.
 */
using System;
using System.Collections.Generic;
using Android.Support.V7.Widget;
using Android.Views;
using MvvmCross.Binding.Droid.BindingContext;
using MvvmCross.Binding.ExtensionMethods;
using MvvmCross.Droid.Support.V7.RecyclerView;
using Syberex.Core.PModels;

namespace Syberex.Droid.Adapters
{

    public class MadahAdapter : MvxRecyclerAdapter
    {
        public MadahAdapter(IMvxAndroidBindingContext bindingContext) : base(bindingContext)
        {
        }

        protected override View InflateViewForHolder(ViewGroup parent, int viewType, IMvxAndroidBindingContext bindingContext)
        {
            // Any view type other than 3 or 2 falls through to the ordinary item layout.
            var layoutId = -1;
            if (viewType == 3)
            {
                layoutId = Resource.Layout.ListItem_Progress;
            }
            else if (viewType == 2)
            {
                layoutId = Resource.Layout.ListItem_ServerNoConnection;
            }
            else
            {
                layoutId = Resource.Layout.ListItem_MadahanItems;
            }

            return bindingContext.BindingInflate(layoutId, parent, false);
        }

        public override int GetItemViewType(int position)
        {
            // Type 3 marks ProgressModel items, 2 marks NoConnectionModel items and 1 marks
            // everything else; each check looks up the item at the position again.
            if (ItemsSource.ElementAt(position) is ProgressModel)
            {
                return 3;
            }

            if (ItemsSource.ElementAt(position) is NoConnectionModel)
            {
                return 2;
            }
            else
            {
                return 1;
            }
        }

        /// <summary>
        /// This and both OnBindViewHolder overrides only forward to the base adapter.
        /// </summary>
        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            return base.OnCreateViewHolder(parent, viewType);
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position, IList<Java.Lang.Object> payloads)
        {
            base.OnBindViewHolder(holder, position, payloads);
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            base.OnBindViewHolder(holder, position);
        }
    }


}
