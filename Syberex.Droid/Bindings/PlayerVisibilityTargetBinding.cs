/*
 * Shows or hides a view with a scale animation, depending on whether the bound value is null. A
 * non-null value pops a gone view in from zero scale. A null value shrinks a visible view to zero
 * and marks it gone when the shrink ends. Views that are invisible, rather than gone or visible,
 * are left untouched.
 */
using System;

using Android.Views;
using Android.Support.V4.View;

using MvvmCross.Binding.Droid.Target;
using Android.Views.Animations;

namespace Syberex.Droid.Bindings
{





    public class PlayerVisibilityTargetBinding
         : MvxAndroidTargetBinding
    {
        public PlayerVisibilityTargetBinding(object target)
            : base(target)
        {
        }

        #region Overrides of MvxAndroidTargetBinding

        public override Type TargetType => typeof(object);
        protected override void SetValueImpl(object target, object value)
        {
            var view = target as View;
            if (view == null)
            {
                return;
            }

            switch (view.Visibility)
            {
                case ViewStates.Gone:
                    // A null value for a view that is already gone needs no change.
                    if (value == null)
                    {
                        return;
                    }
                    // Scale starts at 0, so ScaleXBy(1f) and ScaleY(1f) both end at 1 over 400 ms.
                    view.ScaleX = 0;
                    view.ScaleY = 0;
                    view.Visibility = ViewStates.Visible;
                    ViewCompat.Animate(view).SetDuration(400)
                        .SetInterpolator(new DecelerateInterpolator())
                        .ScaleXBy(1f)
                        .ScaleY(1f)
                        .Start();

                    break;
                case ViewStates.Visible:
                    if (value != null)
                    {
                        // Animating the scale back to full cancels a shrink still running, with
                        // its end action; at full size this changes nothing.
                        ViewCompat.Animate(view).SetDuration(400)
                            .SetInterpolator(new DecelerateInterpolator())
                            .ScaleX(1f)
                            .ScaleY(1f)
                            .Start();
                        return;
                    }
                    // Visibility becomes Gone only in the end action, so the view stays in the
                    // layout while it shrinks.
                    ViewCompat.Animate(view).SetDuration(400)
                        .SetInterpolator(new DecelerateInterpolator())
                        .ScaleX(0f)
                        .ScaleY(0f)
                        .WithEndAction(new Java.Lang.Runnable(() => { view.Visibility = ViewStates.Gone; }))
                        .Start();
                    break;
            }
        }

        #endregion
    }
}
