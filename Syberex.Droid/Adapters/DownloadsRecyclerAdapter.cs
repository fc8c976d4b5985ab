/*
 * Turns collection change events from the bound list into fine-grained RecyclerView notifications,
 * so rows update one by one instead of the whole list redrawing. Any exception raised while
 * notifying is caught and logged as a warning rather than propagated.
 */
using MvvmCross.Binding.Droid.BindingContext;
using MvvmCross.Binding.ExtensionMethods;
using MvvmCross.Droid.Support.V7.RecyclerView;
using MvvmCross.Platform;
using MvvmCross.Platform.Exceptions;
using System;
using System.Collections.Specialized;

namespace Syberex.Droid.Adapters
{
    public class DownloadsRecyclerAdapter : MvxRecyclerAdapter
    {
        public DownloadsRecyclerAdapter(IMvxAndroidBindingContext bindingContext) : base(bindingContext)
        {
        }

        public override void NotifyDataSetChanged(NotifyCollectionChangedEventArgs e)
        {
            try
            {
                switch (e.Action)
                {
                    case NotifyCollectionChangedAction.Add:
                        // For example, two items added at index 3 report positions 3 and 4 as
                        // inserted.
                        NotifyItemRangeInserted(e.NewStartingIndex, e.NewItems.Count);
                        break;
                    case NotifyCollectionChangedAction.Remove:
                        NotifyItemRangeRemoved(e.OldStartingIndex, e.OldItems.Count);
                        break;
                    case NotifyCollectionChangedAction.Replace:
                        NotifyItemRangeChanged(e.NewStartingIndex, e.NewItems.Count);
                        break;
                    case NotifyCollectionChangedAction.Move:
                        // Each moved item is reported on its own: the i-th item goes from
                        // OldStartingIndex + i to NewStartingIndex + i.
                        for (var i = 0; i < e.NewItems.Count; ++i)
                            NotifyItemMoved(e.OldStartingIndex + i, e.NewStartingIndex + i);
                        break;
                    case NotifyCollectionChangedAction.Reset:
                        NotifyAndRaiseDataSetChanged();
                        break;
                }
            }
            catch (Exception exc)
            {
                Mvx.Warning("Exception masked during Adapter RealNotifyDataSetChanged {0}", exc.ToLongString());
            }
        }

        /// <summary>
        /// Calls the parameterless RecyclerView notification, which redraws every row; within this
        /// class it runs only for Reset.
        /// </summary>
        private void NotifyAndRaiseDataSetChanged()
        {
            NotifyDataSetChanged();
        }
    }
}
