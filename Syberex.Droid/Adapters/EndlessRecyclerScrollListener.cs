/*
 * Reports the position of the last visible item from the given linear layout manager on every
 * scroll callback, so subscribers can decide when to load more data.
 */
using Android.Support.V7.Widget;
using System;

namespace Syberex.Droid.Adapters
{
    public class EndlessRecyclerScrollListener : RecyclerView.OnScrollListener
    {
        public event EventHandler<OnLastVisibleItemChangedEventArgs> OnLastVisibleItemChanged;

        readonly LinearLayoutManager _layoutManager;
        /// <summary>
        /// The layout manager must be the one attached to the observed RecyclerView, since
        /// positions are read from it.
        /// </summary>
        public EndlessRecyclerScrollListener(LinearLayoutManager layoutManager)
        {
            _layoutManager = layoutManager;
        }

        public override void OnScrollStateChanged(RecyclerView recyclerView, int newState)
        {
            base.OnScrollStateChanged(recyclerView, newState);
        }

        public override void OnScrolled(RecyclerView recyclerView, int dx, int dy)
        {
            base.OnScrolled(recyclerView, dx, dy);
            // Raised on each OnScrolled call, not only when the position changes; the value is -1
            // when no item is visible.
            OnLastVisibleItemChanged?.Invoke(this, new OnLastVisibleItemChangedEventArgs(_layoutManager.FindLastVisibleItemPosition()));
        }
    }


    public class OnLastVisibleItemChangedEventArgs : EventArgs
    {
        public OnLastVisibleItemChangedEventArgs(int position)
        {
            Position = position;
        }

        public int Position { get; set; }
    }
}
