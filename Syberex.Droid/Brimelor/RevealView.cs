/*
 * Recolours an owner view: Show paints this layer and the owner with the same colour, then hides
 * the layer and clears the running flag before it returns, so the owner keeps the colour.
 * CancelIfIsRunning hides the layer only while the flag is set, and clears the flag in every case.
 */
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Util;
using Android.Views;

namespace Syberex.Droid.Brimelor
{
    /// <summary>A layer that reveals a new colour over its owner, then hands the colour to it.</summary>
    [Register("syberex.droid.brimelor.RevealView")]
    public class RevealView : View
    {
        private bool _running;

        public RevealView(Context context) : base(context) { }
        public RevealView(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public void Show(float radius, Color color, View owner)
        {
            _running = true;
            Background = new ColorDrawable(color);
            Visibility = ViewStates.Visible;
            owner.Background = new ColorDrawable(color);
            Visibility = ViewStates.Invisible;
            _running = false;
        }

        public void CancelIfIsRunning()
        {
            if (_running)
                Visibility = ViewStates.Invisible;
            _running = false;
        }
    }
}
