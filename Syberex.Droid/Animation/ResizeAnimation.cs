/*
 * Animates a view's layout width and height from its size at construction time to a target size,
 * setting new layout parameters on each frame.
 */
using Android.Graphics;
using Android.Views;
using Android.Views.Animations;

namespace Syberex.Droid.Animation
{
    public class ResizeAnimation : Android.Views.Animations.Animation
    {
        private readonly View _view;
        private readonly int _newWidht;
        private readonly int _newHeight;
        private int _startWidth;
        private int _startHeight;

        public ResizeAnimation(View view, int newWidht, int newHeight)
        {
            _view = view;
            _newWidht = newWidht;
            _newHeight = newHeight;

            // The start size is captured here, so the view should already be laid out; before
            // layout both values are 0.
            _startWidth = view.Width;
            _startHeight = view.Height;
        }

        protected override void ApplyTransformation(float interpolatedTime, Transformation t)
        {
            // Linear interpolation: going from width 100 to 300 at interpolatedTime 0.5 gives 100
            // + 200 * 0.5 = 200.
            int nextWidth = _startWidth + (int)((_newWidht - _startWidth) * interpolatedTime);
            int nextheight = _startHeight + (int)((_newHeight - _startHeight) * interpolatedTime);

            _view.LayoutParameters.Width = nextWidth;
            _view.LayoutParameters.Height = nextheight;
            _view.RequestLayout();
        }

        public override bool WillChangeBounds()
        {
            return true;
        }

        
    }
}
