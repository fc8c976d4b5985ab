/*
 * Base for preference rows that build themselves in their constructors. Setup calls Initialize,
 * then inflates the subclass's layout into the row, then calls InitializeViews, then connects the
 * row's Click event to OnClick. Because this runs inside the base constructor, the subclass's
 * overrides run before its own constructor body does.
 */
using System;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace Peltetix.Droid.Persian.Controls.Preferences
{
    /// <summary>
    /// A preference row: a horizontal layout holding the views of the layout its subclass names,
    /// inflated into it; a tap on the row reaches OnClick.
    /// </summary>
    public abstract class LinearPreferenceBase : LinearLayout
    {
        #region Constructor
        /// <summary>
        /// Wraps an existing Java object whose children already exist, so Setup is not called.
        /// </summary>
        protected LinearPreferenceBase(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        protected LinearPreferenceBase(Context context, IAttributeSet attrs, int defStyleAttr)
            : base(context, attrs, defStyleAttr)
        {
            Setup();
        }

        protected LinearPreferenceBase(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
            Setup();
        }

        protected LinearPreferenceBase(Context context)
            : base(context)
        {
            Setup();
        }
        #endregion

        /// <summary>
        /// The order of steps matters. Initialize comes first so that GetResourceId can use what it
        /// prepares. Inflating with attachToRoot set to true makes the layout's views children of
        /// this row. InitializeViews runs after inflation so its lookups find those views.
        /// </summary>
        private void Setup()
        {
            Initialize();
            LayoutInflater.From(Context).Inflate(GetResourceId(), this, true);
            InitializeViews(this);
            Click += OnClick;
        }

        /// <summary>
        /// Layout whose views fill the row.
        /// </summary>
        protected abstract int GetResourceId();

        protected virtual void Initialize()
        {
        }

        protected virtual void InitializeViews(ViewGroup layout)
        {
        }

        /// <summary>
        /// Runs when the whole row is tapped; by default it does nothing.
        /// </summary>
        protected virtual void OnClick(object sender, EventArgs e)
        {
        }
    }
}
