/*
 * Builds LinearLayout parameters, reads the size a view's layout parameters ask for, and sets or
 * clears the activity's orientation lock. Each method keeps no state and works only on the view or
 * activity it is given.
 */
using Android.App;
using Android.Content.PM;
using Android.Views;
using Android.Widget;

namespace CustomControls.AldevanLib
{
    /// <summary>
    /// Layout helpers: layout parameters and the device orientation lock.
    /// </summary>
    public static class AldevanLayout
    {
        /// <summary>
        /// These are sentinel sizes, not pixels, so a width or height built here or read back by
        /// GetLayoutParamsSize may be one of them instead of a real size.
        /// </summary>
        public const int MatchParent = ViewGroup.LayoutParams.MatchParent;
        public const int WrapContent = ViewGroup.LayoutParams.WrapContent;

        public static LinearLayout.LayoutParams LinearLayoutParams(int width, int height)
        {
            return new LinearLayout.LayoutParams(width, height);
        }

        /// <summary>
        /// The weight shares the parent's spare room along its orientation, and the gravity places
        /// the child inside its own cell.
        /// </summary>
        public static LinearLayout.LayoutParams LinearLayoutParams(int width, int height, float weight, GravityFlags gravity)
        {
            LinearLayout.LayoutParams layoutParams = new LinearLayout.LayoutParams(width, height, weight);
            // Gravity is set after construction because this constructor takes only width, height
            // and weight.
            layoutParams.Gravity = gravity;
            return layoutParams;
        }

        /// <summary>
        /// The width and height the view's LayoutParameters ask for; null when it has none.
        /// </summary>
        public static System.Drawing.Size? GetLayoutParamsSize(View view)
        {
            if (view.LayoutParameters == null)
            {
                return null;
            }
            // This is the requested size, not the measured one, so either side may be MatchParent
            // or WrapContent.
            return new System.Drawing.Size(view.LayoutParameters.Width, view.LayoutParameters.Height);
        }

        public static void LockDeviceOrientation(Activity activity)
        {
            activity.RequestedOrientation = ScreenOrientation.Locked;
        }

        public static void UnlockDeviceOrientation(Activity activity)
        {
            // Unspecified hands the orientation back to the system, which undoes Locked.
            activity.RequestedOrientation = ScreenOrientation.Unspecified;
        }
    }
}
