/*
 * Shows a bitmap inside nested horizontal and vertical scroll views and lets the user pan and
 * pinch-zoom it. Touches land on the intercepting container, whose ScrollHandler scrolls both
 * views by finger movement and forwards every event to a ScaleGestureDetector. At the start of a
 * pinch, the listener records which bitmap pixel is under the focus. Each scale step multiplies
 * ScaleFactor, clamps it, and calls ChangeImageViewSize, which resizes the image view and scrolls
 * so that the recorded pixel stays under the fingers. The container size is learned from a global
 * layout callback, and FitToScreen does nothing until that size is known.
 */
using System;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Util;
using Android.Views;
using Android.Widget;
using Android.Runtime;
using CustomControls.AldevanControls;
using CustomControls.AldevanLib;
using VelnoTor;

namespace CustomControls.AldevanFragments
{
    public class AldevanImageZoomFragment : Fragment
    {
        //Safety Measures (don't touch)
        public Bitmap CurrentBitmap = null;

        //Parameters
        public float MaxScaleFactor = 10f;
        /// <summary>
        /// MinScaleFactor and MaxScaleFactor bound only pinch zooming. FitToScreen sets ScaleFactor
        /// without clamping, so a fitted scale can fall outside this range.
        /// </summary>
        public float MinScaleFactor = 0.1f;
        /// <summary>
        /// Screen pixels per bitmap pixel; the image view is sized to the bitmap size times this
        /// value.
        /// </summary>
        public float ScaleFactor = 1f;
        /// <summary>
        /// Set at pinch start and cleared on finger up; while it is true, Move events do not pan.
        /// </summary>
        public bool ScalingActive = false;
        /// <summary>
        /// Pinch focus in container coordinates, captured once at pinch start.
        /// </summary>
        public PointF ScaleFocus = new PointF();
        /// <summary>
        /// Stays 0x0 until Layout_SizeReady runs; ChangeImageViewSize and FitToScreen treat zero as
        /// unknown.
        /// </summary>
        public Size ScrollViewSize = new Size(0, 0);

        #region "Modes"
        /// <summary>
        /// NormalMode means the scaled image covers the container on both axes, and SmallMode means
        /// it is smaller on at least one axis. CenterMode is only the initial start mode, so the
        /// first sizing centers the image.
        /// </summary>
        public enum ScaleMode { NormalMode = 0, SmallMode = 1, CenterMode = 2 }
        /// <summary>
        /// These are bit flags: CenterBoth is CenterHorizontal | CenterVertical, and they are
        /// tested with bitwise AND.
        /// </summary>
        public enum CenterMode { None = 0x0, CenterHorizontal = 0x1, CenterVertical = 0x2, CenterBoth = 0x3 }
        /// <summary>
        /// Copied from ScaleMode_SM at each pinch start; it decides which scroll formula
        /// ChangeImageViewSize uses for the whole gesture.
        /// </summary>
        public ScaleMode StartScaleMode_SM = ScaleMode.CenterMode;
        public ScaleMode ScaleMode_SM = ScaleMode.CenterMode;
        public CenterMode CenterMode_SM = CenterMode.CenterBoth;
        /// <summary>
        /// The bitmap coordinate under the pinch focus, used to keep that spot still while zooming.
        /// </summary>
        public PointF FocusPixelOnOriginalBitmap = new PointF();

        #endregion

        //Objects
        public AldevanControls.AldevanInterceptingRelativeLayout Container_RL;
        public ImageView Image_IV;
        public HorizontalScrollView Horizontal_SV;
        public ScrollView Vertical_SV;
        ScaleGestureDetector SGD;

        public class ScaleGestureListener :
        Java.Lang.Object,
        ScaleGestureDetector.IOnScaleGestureListener
        {
            private AldevanImageZoomFragment Owner;
            public ScaleGestureListener(AldevanImageZoomFragment owner)
            {
                Owner = owner;
            }

            public bool OnScale(ScaleGestureDetector detector)
            {
                // Detector factors compound, for example 2.0 × 1.5 = 3.0, and the result is then
                // clamped to the range 0.1 to 10.
                Owner.ScaleFactor *= detector.ScaleFactor;
                Owner.ScaleFactor = Math.Max(Owner.MinScaleFactor, Math.Min(Owner.MaxScaleFactor, Owner.ScaleFactor));

                Owner.ChangeImageViewSize();
                return true;
            }
            public bool OnScaleBegin(ScaleGestureDetector detector)
            {
                // With no bitmap there is nothing to scale, so the gesture is declined.
                if (Owner.CurrentBitmap == null) return false;

                Owner.ScalingActive = true;
                Owner.ScaleFocus = new PointF(detector.FocusX, detector.FocusY);

                if (Owner.CenterMode_SM == CenterMode.None)
                {
                    // With no centering, the image starts at the scroll origin. For example,
                    // ScrollX 200, focus X 100 and scale 2 give bitmap x 150.
                    Owner.FocusPixelOnOriginalBitmap = new PointF(
                     (Owner.Horizontal_SV.ScrollX + Owner.ScaleFocus.X) / Owner.ScaleFactor,
                     (Owner.Vertical_SV.ScrollY + Owner.ScaleFocus.Y) / Owner.ScaleFactor
                     );
                }
                else
                {
                    int inset_height = 0;
                    int inset_width = 0;

                    // A centered image is offset by half the unused space, so that offset is
                    // removed first. For example, a container 1000 high with an image view 600
                    // high gives an inset of 200; a negative inset means overflow and is treated
                    // as 0.
                    if (((int)Owner.CenterMode_SM & (int)CenterMode.CenterVertical) > 0)
                    {
                        inset_height = (Owner.ScrollViewSize.Height - Owner.Image_IV.Height) / 2;
                        if (inset_height < 0) inset_height = 0;
                    }
                    if (((int)Owner.CenterMode_SM & (int)CenterMode.CenterHorizontal) > 0)
                    {
                        inset_width = (Owner.ScrollViewSize.Width - Owner.Image_IV.Width) / 2;
                        if (inset_width < 0) inset_width = 0;
                    }

                    float x = (Owner.Horizontal_SV.ScrollX - inset_width + Owner.ScaleFocus.X) / Owner.ScaleFactor;
                    float y = (Owner.Vertical_SV.ScrollY - inset_height + Owner.ScaleFocus.Y) / Owner.ScaleFactor;

                    // The result is clamped to the bitmap bounds so a focus on the empty margin
                    // maps to the nearest edge.
                    Owner.FocusPixelOnOriginalBitmap = new PointF(
                        Math.Max(0, Math.Min(x, Owner.CurrentBitmap.Width)),
                        Math.Max(0, Math.Min(y, Owner.CurrentBitmap.Height))
                        );
                }
                Owner.StartScaleMode_SM = Owner.ScaleMode_SM;

                return true;
            }
            public void OnScaleEnd(ScaleGestureDetector detector)
            {

            }
        }
        public class ScrollHandler :
        Java.Lang.Object,
        View.IOnTouchListener
        {
            float mx;
            float my;
            float curX;
            float curY;
            private AldevanImageZoomFragment Owner;
            public ScrollHandler(AldevanImageZoomFragment owner)
            {
                Owner = owner;
            }
            /// <summary>
            /// Down stores the anchor point. Move scrolls by the difference from the last point and
            /// then moves the anchor, so each step is incremental.
            /// </summary>
            public bool OnTouch(View v, MotionEvent e)
            {
                switch (e.Action)
                {
                    case MotionEventActions.Down:
                        mx = e.GetX();
                        my = e.GetY();
                        break;
                    case MotionEventActions.Move:
                        if (Owner.ScalingActive) break;
                        curX = e.GetX();
                        curY = e.GetY();
                        // The delta is previous minus current so the content follows the finger:
                        // moving right by 30 px scrolls by -30. The same delta goes to both scroll
                        // views.
                        Owner.Vertical_SV.ScrollBy((int)(mx - curX), (int)(my - curY));
                        Owner.Horizontal_SV.ScrollBy((int)(mx - curX), (int)(my - curY));
                        mx = curX;
                        my = curY;
                        break;
                    case MotionEventActions.Up:
                        Owner.ScalingActive = false;
                        break;
                }
                // Every event, pinch included, is also fed to the scale detector, and returning
                // true keeps the gesture stream coming here.
                Owner.SGD.OnTouchEvent(e);
                return true;
            }
        }
        internal void CleanUpBitmap()
        {
            if (CurrentBitmap != null)
            {
                CurrentBitmap.Recycle();
                CurrentBitmap = null;
            }
        }

        public event EventHandler ViewDone;

        /// <summary>
        /// This method dereferences CurrentBitmap, so a bitmap must be set first. The first branch
        /// runs when the container size is known and the scaled image is smaller on at least one
        /// axis. Only those axes are centered and recorded in CenterMode_SM. For example, 400x300
        /// at scale 2 in a 1080x1920 container is centered both ways.
        /// </summary>
        public void ChangeImageViewSize()
        {
            if (ScrollViewSize.Width > 0 && ScrollViewSize.Height > 0 &&
                (ScaleFactor * CurrentBitmap.Width < ScrollViewSize.Width
                || ScaleFactor * CurrentBitmap.Height < ScrollViewSize.Height))
            {
                FrameLayout.LayoutParams verticalSV_LP = new FrameLayout.LayoutParams(AldevanLayout.MatchParent, AldevanLayout.MatchParent);
                FrameLayout.LayoutParams imageIV_LP = new FrameLayout.LayoutParams((int)(ScaleFactor * CurrentBitmap.Width), (int)(ScaleFactor * CurrentBitmap.Height));

                verticalSV_LP.Gravity = GravityFlags.Left;
                imageIV_LP.Gravity = GravityFlags.Top;

                // CenterMode_SM is reset before the flags are OR-ed back in, so flags from an
                // earlier size do not linger.
                CenterMode_SM = CenterMode.None;

                if (ScaleFactor * CurrentBitmap.Width < ScrollViewSize.Width)
                {
                    verticalSV_LP.Gravity = GravityFlags.Center;
                    CenterMode_SM |= CenterMode.CenterHorizontal;
                }
                if (ScaleFactor * CurrentBitmap.Height < ScrollViewSize.Height)
                {
                    imageIV_LP.Gravity = GravityFlags.CenterVertical;
                    CenterMode_SM |= CenterMode.CenterVertical;
                }

                Vertical_SV.LayoutParameters = verticalSV_LP;
                Image_IV.LayoutParameters = imageIV_LP;
                ScaleMode_SM = ScaleMode.SmallMode;
            }
            else
            {
                Vertical_SV.LayoutParameters = new FrameLayout.LayoutParams(AldevanLayout.MatchParent, AldevanLayout.MatchParent);

                Image_IV.LayoutParameters = new FrameLayout.LayoutParams((int)(ScaleFactor * CurrentBitmap.Width), (int)(ScaleFactor * CurrentBitmap.Height));
                ScaleMode_SM = ScaleMode.NormalMode;
                CenterMode_SM = CenterMode.None;
            }

            // The scroll is chosen so the recorded bitmap pixel lands under the focus: pixel ×
            // scale − focus. For example, 150 × 3 − 100 = 350.
            if (StartScaleMode_SM == ScaleMode.NormalMode || StartScaleMode_SM == ScaleMode.SmallMode)
            {
                PointF newScroll = new PointF(
                    FocusPixelOnOriginalBitmap.X * ScaleFactor - ScaleFocus.X,
                    FocusPixelOnOriginalBitmap.Y * ScaleFactor - ScaleFocus.Y
                    );
                Horizontal_SV.ScrollTo((int)newScroll.X, (int)newScroll.Y);
                Vertical_SV.ScrollTo((int)newScroll.X, (int)newScroll.Y);
            }
            else if (StartScaleMode_SM == ScaleMode.CenterMode)
            {
                // This puts the middle of the scaled bitmap at the middle of the container. The
                // halves use integer division, so a 401-wide bitmap uses 200.
                PointF newScroll = new PointF(
                    (CurrentBitmap.Width / 2) * ScaleFactor - (ScrollViewSize.Width / 2),
                    (CurrentBitmap.Height / 2) * ScaleFactor - (ScrollViewSize.Height / 2)
                    );

                Horizontal_SV.ScrollTo((int)newScroll.X, (int)newScroll.Y);
                Vertical_SV.ScrollTo((int)newScroll.X, (int)newScroll.Y);
            }
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            //use this to return your custom view for this Fragment
            return inflater.Inflate(Resource.Layout.aldevan_image_zoom_fragment, container, false);
        }
        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);
            Image_IV = view.FindViewById<ImageView>(Resource.Id.NIZF_Image_IV);
            Horizontal_SV = view.FindViewById<HorizontalScrollView>(Resource.Id.NIZF_Horizontal_SV);
            Vertical_SV = view.FindViewById<ScrollView>(Resource.Id.NIZF_Vertical_SV);
            Container_RL = view.FindViewById<AldevanControls.AldevanInterceptingRelativeLayout>(Resource.Id.NIZF_Container_RL);

            // The container intercepts all touches, so this listener receives both panning and
            // pinch events.
            Container_RL.SetOnTouchListener(new ScrollHandler(this));
            SGD = new ScaleGestureDetector(Activity, new ScaleGestureListener(this));


            // Layout_SizeReady runs after layout, when the container has real dimensions.
            Container_RL.ViewTreeObserver.AddOnGlobalLayoutListener(new OnGlobalLayoutListener(Container_RL, Container_RL.ViewTreeObserver, Layout_SizeReady));

            if (Image_IV != null)
            {
                Image_IV.SetImageBitmap(CurrentBitmap);
                // If the container size is still 0x0, this call does nothing; Layout_SizeReady
                // repeats the fit once the size is known.
                FitToScreen();
            }
        }

        /// <summary>
        /// Writes the current zoom, scroll and size state to the log under the tag "Test".
        /// </summary>
        void Test()
        {
            Log.Info("Test", "-------------------------------");
            Log.Info("Test", "Scale Factor: " + ScaleFactor);
            Log.Info("Test", "Horizontal: " + Horizontal_SV.ScrollX + ", " + Horizontal_SV.ScrollY);
            Log.Info("Test", "Vertical: " + Vertical_SV.ScrollX + ", " + Vertical_SV.ScrollY);
            Log.Info("Test", "Image Size: " + CurrentBitmap.Width + ", " + CurrentBitmap.Height);
            Log.Info("Test", "Image View Size: " + Image_IV.Width + ", " + Image_IV.Height);
            Log.Info("Test", "Last Zoom Focus: " + ScaleFocus.X + ", " + ScaleFocus.Y);
            Log.Info("Test", "Container Size: " + ScrollViewSize.Width + ", " + ScrollViewSize.Height);
            Log.Info("Test", "-------------------------------");
        }

        void Layout_SizeReady(object sender, ViewTreeObserver e)
        {
            OnGlobalLayoutListener listener = sender as OnGlobalLayoutListener;
            if (listener.OwnerView.Equals(Container_RL))
            {
                Vertical_SV.ViewTreeObserver.RemoveOnGlobalLayoutListener(listener);

                // The container's measured size becomes the viewport used by all scaling math.
                ScrollViewSize = new Size(Container_RL.Width, Container_RL.Height);

                if (CurrentBitmap != null)
                {
                    FitToScreen();
                }
            }
        }

        /// <summary>
        /// The previous bitmap is recycled before the new one is stored. If the view does not exist
        /// yet, the bitmap is only kept, and OnViewCreated displays it later.
        /// </summary>
        public void SetBitmap(Bitmap bitmap)
        {
            if (CurrentBitmap != null)
            {
                CurrentBitmap.Recycle();
                CurrentBitmap = null;
            }
            CurrentBitmap = bitmap;
            if (Image_IV != null)
            {
                Image_IV.SetImageBitmap(CurrentBitmap);
                FitToScreen();
            }
        }
        public void SetBitmap(Bitmap bitmap, bool recycle)
        {
            // Passing false leaves the previous bitmap intact for a caller that still uses it.
            if (recycle)
            {
                if (CurrentBitmap != null)
                {
                    CurrentBitmap.Recycle();
                    CurrentBitmap = null;
                }
            }
            CurrentBitmap = bitmap;
            if (Image_IV != null)
            {
                Image_IV.SetImageBitmap(CurrentBitmap);
                FitToScreen();
            }
        }
        /// <summary>
        /// Picks the largest scale at which the whole bitmap fits. For example, a 2160x1440 bitmap
        /// in a 1080x1920 container gives min(0.5, 1.33) = 0.5, which is 1080x720.
        /// ChangeImageViewSize then centers it vertically in SmallMode.
        /// </summary>
        public void FitToScreen()
        {
            if ((CurrentBitmap != null) && (ScrollViewSize != null))
            {
                if (ScrollViewSize.Width != 0 && ScrollViewSize.Height != 0)
                {
                    //fit as much as possible
                    ScaleFactor = Math.Min((float)ScrollViewSize.Width / CurrentBitmap.Width,
                        (float)ScrollViewSize.Height / CurrentBitmap.Height);
                    ChangeImageViewSize();
                }

            }
        }
    }
}
