/*
 * A RelativeLayout that claims every touch event before its children see it. All gestures
 * therefore reach this layout's own touch listener instead of any child scroll views.
 */
using Android.Content;
using Android.Graphics;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace CustomControls.AldevanControls
{
    public class AldevanInterceptingRelativeLayout : RelativeLayout
    {

        public AldevanInterceptingRelativeLayout(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
            Initialize();
        }
        public AldevanInterceptingRelativeLayout(Context context, IAttributeSet attrs, int defStyle)
            : base(context, attrs, defStyle)
        {
            Initialize();
        }
        void Initialize()
        {
        }
        /// <summary>
        /// Returning true for every event means child views never receive touches directly.
        /// </summary>
        public override bool OnInterceptTouchEvent(MotionEvent ev)
        {
            return true;
        }
    }
}
