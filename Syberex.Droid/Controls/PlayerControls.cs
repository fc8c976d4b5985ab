/*
 * Custom views for the player and the madahan screens, each registered under a Java name so that
 * layouts can inflate it. The buttons and picture views specialise ImageButton and
 * PeltetixImageView by overriding members. The list creates its own adapter and passes its layout
 * mode straight through to that adapter.
 */
using System;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Widget;
using MvvmCross.Droid.Support.V7.RecyclerView;
using Syberex.Droid.Adapters;
using Syberex.Droid.Enums;

namespace Syberex.Droid.Controls
{
    /// <summary>A player button; disabled, it does not take taps.</summary>
    [Register("syberex.droid.controls.MediaButton")]
    public class MediaButton : ImageButton
    {
        public MediaButton(Context context) : base(context) { }
        public MediaButton(Context context, IAttributeSet attrs) : base(context, attrs) { }

        /// <summary>
        /// Reads and writes the view's own Enabled flag, so a binding to IsEnabled turns taps on
        /// and off directly.
        /// </summary>
        public bool IsEnabled
        {
            get => Enabled;
            set => Enabled = value;
        }
    }

    /// <summary>The player's favourite button.</summary>
    [Register("syberex.droid.controls.FavButton")]
    public class FavButton : ImageButton
    {
        public FavButton(Context context) : base(context) { }
        public FavButton(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    /// <summary>A round picture: a square one cropped to a circle.</summary>
    [Register("syberex.droid.controls.CircleImageView")]
    public class CircleImageView : PeltetixImageView
    {
        public CircleImageView(Context context) : base(context) { }
        public CircleImageView(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public override bool WithCircleTransform => true;

        /// <summary>
        /// Reports an aspect ratio of 1, so the two sides are equal, as the circle transform needs.
        /// </summary>
        protected override float GetApectRato() => 1;
    }

    /// <summary>A performer's picture from the app's madahan pictures, by the performer's image name.</summary>
    [Register("syberex.droid.controls.MadahThumbnail")]
    public class MadahThumbnail : PeltetixImageView
    {
        public MadahThumbnail(Context context) : base(context) { }
        public MadahThumbnail(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public string MadahImageName
        {
            get => ImageName;
            // Null and empty values pass through unchanged. Any other name gets the folder prefix,
            // so "a.jpg" is stored as "madahan/a.jpg", and the getter returns the prefixed form.
            set => ImageName = string.IsNullOrEmpty(value) ? value : "madahan/" + value;
        }

        protected override int GetMaxImageSize() => 600;
    }

    /// <summary>The madahan list, laid out as a grid or as lines.</summary>
    [Register("syberex.droid.controls.MadahanList")]
    public class MadahanList : MvxRecyclerView
    {
        /// <summary>
        /// The adapter is set once, here. ViewMode casts Adapter back to MadahanAdapter, so
        /// assigning an adapter of another type would make ViewMode throw.
        /// </summary>
        public MadahanList(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Adapter = new MadahanAdapter();
        }

        public MadahanListModes ViewMode
        {
            get => ((MadahanAdapter)Adapter).ViewMode;
            set => ((MadahanAdapter)Adapter).ViewMode = value;
        }
    }
}
