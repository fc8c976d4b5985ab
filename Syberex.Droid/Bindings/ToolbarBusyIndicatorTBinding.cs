/*
 * Binds a boolean view-model value to a ProgressBar's visibility, hiding it entirely rather than
 * leaving an empty space.
 */
using Android.Views;
using Android.Widget;
using MvvmCross.Binding.Droid.Target;
using System;

namespace Syberex.Droid.Bindings
{
    public class ToolbarBusyIndicatorTBinding : MvxAndroidTargetBinding
    {
        public ToolbarBusyIndicatorTBinding(object target) : base(target)
        {
        }

        public override Type TargetType => typeof(bool);

        protected override void SetValueImpl(object target, object value)
        {
            var view = target as ProgressBar;
            if (view == null)
                return;

            // True shows the bar and false uses Gone, which removes it from layout; a target that
            // is not a ProgressBar is ignored.
            if ((bool)value)
                view.Visibility = ViewStates.Visible;
            else
                view.Visibility = ViewStates.Gone;
        }
    }
}
