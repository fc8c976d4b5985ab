/*
 * Shows the same items either as a grid or as a linear list, chosen by ViewMode. Every position
 * gets one view type derived from the current mode, and InflateViewForHolder maps that type to the
 * matching layout. Changing the mode redraws all rows, so the new layout is applied.
 */
using Android.Support.V7.Widget;
using Android.Views;
using MvvmCross.Binding.Droid.BindingContext;
using MvvmCross.Droid.Support.V7.RecyclerView;
using System;
using Syberex.Droid.Enums;

namespace Syberex.Droid.Adapters
{
    public class MadahanAdapter : MvxRecyclerAdapter
    {
        public enum ItemTypes
        {
            Mode1 = 1101,
            Mode2 = 1102,
        }

        MadahanListModes _viewMode = MadahanListModes.Grid;

        public MadahanListModes ViewMode
        {
            get => _viewMode; set
            {
                // Setting the same mode again does nothing, which avoids a needless full redraw.
                if (value == _viewMode) return;
                this._viewMode = value;
                NotifyDataSetChanged();
            }
        }

        public MadahanAdapter() : base()
        {

        }

        public override int GetItemViewType(int position)
        {
            // The type depends only on the mode, not on the item, so all rows share one layout at
            // a time.
            switch (_viewMode)
            {
                case MadahanListModes.Grid:
                    return (int)ItemTypes.Mode1;
                case MadahanListModes.Linear:
                    return (int)ItemTypes.Mode2;
                default:
                    throw new System.ArgumentException("ViewMode");
            }
        }

        protected override View InflateViewForHolder(ViewGroup parent, int viewType, IMvxAndroidBindingContext bindingContext)
        {
            int layoutId = 0;
            if (viewType == (int)ItemTypes.Mode1)
            {
                layoutId = Resource.Layout.ListItem_MadahanMode1;
            }
            else if (viewType == (int)ItemTypes.Mode2)
            {
                layoutId = Resource.Layout.ListItem_MadahanMode2;
            }
            return bindingContext.BindingInflate(layoutId, parent, false);
        }

    }
}
