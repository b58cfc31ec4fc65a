/*
 * Lets the user crop a bitmap by dragging four edge handles over the displayed image, then raises
 * CropDone with the cut-out bitmap. Each handle sits at the inner edge of a shade view, and one
 * DragTouchListener per side resizes that shade as its handle is dragged, clamped between a
 * minimum and the container size. Two one-shot global-layout callbacks record the container and
 * image view sizes; SetMinimums then works out where the scaled image lies inside the view so the
 * shades start at the image's edges. GetDimension turns the four shade sizes back into a rectangle
 * in bitmap pixels, which feeds the status text and the crop button. SetBitmap needs the view to
 * exist, and the fragment recycles the bitmap it holds when it is replaced or cleaned up.
 */
using Android.App;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using CustomControls.AldevanLib;
using System;
using System.Linq;
using VelnoTor;

namespace CustomControls.AldevanFragments
{
    public class AldevanImageCropFragment : Fragment
    {
        /// <summary>
        /// Bitmap passed to SetBitmap; it is recycled when replaced or in CleanUpMemory, so a
        /// caller's reference to it stops being usable then.
        /// </summary>
        Android.Graphics.Bitmap CurrentBitmap;

        RelativeLayout CropContainer_RL;
        ImageView Display_IV;
        TextView Status_TV;

        ImageView Crop_IV;

        View TopShade_V;
        View TopDrag_V;

        View BottomShade_V;
        View BottomDrag_V;

        View LeftShade_V;
        View LeftDrag_V;

        View RightShade_V;
        View RightDrag_V;

        public event EventHandler<Android.Graphics.Bitmap> CropDone;

        /// <summary>
        /// One listener per side, created only once the container has been measured, so all four
        /// are null before the first layout pass.
        /// </summary>
        DragTouchListener Top_DTL;
        DragTouchListener Bottom_DTL;
        DragTouchListener Left_DTL;
        DragTouchListener Right_DTL;

        /// <summary>
        /// ContainerSize bounds how far shades can grow; ImageDrawnSize is the bitmap's on-screen
        /// size after fitting; MinSize holds the empty band beside (Width) and above or below
        /// (Height) the fitted image. All stay null until measured.
        /// </summary>
        Android.Util.Size ContainerSize;
        Android.Util.Size DisplayImageViewSize;
        Android.Util.Size ImageDrawnSize;
        Android.Util.Size MinSize;

        /// <summary>
        /// Last rectangle computed by GetDimension, in bitmap pixel coordinates.
        /// </summary>
        Android.Graphics.Rect CropRect;

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // Inflate the layout for this fragment
            return inflater.Inflate(Resource.Layout.aldevan_image_crop_fragment, container, false);
        }

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);

            CropContainer_RL = view.FindViewById<RelativeLayout>(Resource.Id.NICF_CropContainer_RL);
            Display_IV = view.FindViewById<ImageView>(Resource.Id.NICF_Diaplay_IV);
            Status_TV = view.FindViewById<TextView>(Resource.Id.NICF_Status_TV);

            Crop_IV = view.FindViewById<ImageView>(Resource.Id.NICF_Crop_IV);
            Crop_IV.Click += Crop_IV_Click;

            TopShade_V = view.FindViewById(Resource.Id.NICF_TopShade_V);
            TopDrag_V = view.FindViewById(Resource.Id.NICF_TopDrag_V);
            BottomShade_V = view.FindViewById(Resource.Id.NICF_BottomShade_V);
            BottomDrag_V = view.FindViewById(Resource.Id.NICF_BottomDrag_V);
            LeftShade_V = view.FindViewById(Resource.Id.NICF_LeftShade_V);
            LeftDrag_V = view.FindViewById(Resource.Id.NICF_LeftDrag_V);
            RightShade_V = view.FindViewById(Resource.Id.NICF_RightShade_V);
            RightDrag_V = view.FindViewById(Resource.Id.NICF_RightDrag_V);

            // The container goes first: its handles must exist when the image view's size applies
            // a bitmap that was set before layout.
            CropContainer_RL.ViewTreeObserver.AddOnGlobalLayoutListener(new OnGlobalLayoutListener(CropContainer_RL, CropContainer_RL.ViewTreeObserver, Layout_SizeReady));
            Display_IV.ViewTreeObserver.AddOnGlobalLayoutListener(new OnGlobalLayoutListener(Display_IV, Display_IV.ViewTreeObserver, Layout_SizeReady));
        }

        private void Crop_IV_Click(object sender, EventArgs e)
        {
            // Recomputes from the current shade sizes rather than trusting the last stored
            // rectangle, and refreshes the status text.
            GetDimension();

            if (CropRect.Width() > 0 && CropRect.Height() > 0)
            {
                // Cuts the rectangle out of the full-resolution bitmap rather than the scaled
                // view; CurrentBitmap itself is left in place and still owned by this fragment.
                var NewBM = Android.Graphics.Bitmap.CreateBitmap(CurrentBitmap, CropRect.Left, CropRect.Top, CropRect.Width(), CropRect.Height());

                CropDone?.Invoke(this, NewBM);
            }
            else
            {
                Toast.MakeText(Activity, "The width and height of the cropped section must be valid", ToastLength.Short).Show();
            }
        }

        /// <summary>
        /// Each branch removes its own listener, so later layout passes neither rebuild the handle
        /// listeners nor re-measure.
        /// </summary>
        void Layout_SizeReady(object sender, ViewTreeObserver e)
        {
            var OGLL = sender as OnGlobalLayoutListener;

            if (OGLL.OwnerView.Equals(CropContainer_RL))
            {
                CropContainer_RL.ViewTreeObserver.RemoveOnGlobalLayoutListener(OGLL);
                ContainerSize = new Android.Util.Size(CropContainer_RL.Width, CropContainer_RL.Height);

                // Direction is the way a handle moves to shrink the crop: the top handle moves
                // down, the bottom up, the left right and the right left. Every listener gets the
                // full container size as its upper bound.
                Top_DTL = new DragTouchListener(TopDrag_V, TopShade_V, this, DragTouchListener.MoveDirection.Down, ContainerSize.Width, ContainerSize.Height);
                TopDrag_V.SetOnTouchListener(Top_DTL);

                Bottom_DTL = new DragTouchListener(BottomDrag_V, BottomShade_V, this, DragTouchListener.MoveDirection.Up, ContainerSize.Width, ContainerSize.Height);
                BottomDrag_V.SetOnTouchListener(Bottom_DTL);

                Left_DTL = new DragTouchListener(LeftDrag_V, LeftShade_V, this, DragTouchListener.MoveDirection.Right, ContainerSize.Width, ContainerSize.Height);
                LeftDrag_V.SetOnTouchListener(Left_DTL);

                Right_DTL = new DragTouchListener(RightDrag_V, RightShade_V, this, DragTouchListener.MoveDirection.Left, ContainerSize.Width, ContainerSize.Height);
                RightDrag_V.SetOnTouchListener(Right_DTL);
            }

            if (OGLL.OwnerView.Equals(Display_IV))
            {
                Display_IV.ViewTreeObserver.RemoveOnGlobalLayoutListener(OGLL);
                DisplayImageViewSize = new Android.Util.Size(Display_IV.Width, Display_IV.Height);

                // A bitmap set before this point skipped SetMinimums, so this call applies it now.
                SetMinimums();
            }
        }

        /// <summary>
        /// Requires OnViewCreated to have run, since the image view is used directly. The previous
        /// bitmap is recycled first; the new one is kept by reference and recycled on the next call
        /// or in CleanUpMemory.
        /// </summary>
        public void SetBitmap(Android.Graphics.Bitmap bitmap)
        {
            if (CurrentBitmap != null)
            {
                CurrentBitmap.Recycle();
                CurrentBitmap = null;
            }

            System.GC.Collect(System.GC.MaxGeneration, GCCollectionMode.Default, true);

            CurrentBitmap = bitmap;
            Display_IV.SetImageBitmap(CurrentBitmap);

            // Only takes effect once the image view has been measured; otherwise Layout_SizeReady
            // calls it later.
            SetMinimums();
        }

        public void CleanUpMemory()
        {
            if (CurrentBitmap != null)
            {
                CurrentBitmap.Recycle();
                CurrentBitmap = null;
            }

            System.GC.Collect(System.GC.MaxGeneration, GCCollectionMode.Default, true);
        }

        /// <summary>
        /// Works out where the bitmap lands inside the image view when divided by the larger of the
        /// two ratios, so it fits whole, with half the leftover space on each side. Example: a
        /// 2000x1000 bitmap in a 1000x1000 view gives scales 2 and 1, uses 2, draws 1000x500, and
        /// leaves bands of 0 at the sides and 250 above and below. Those bands become each shade's
        /// minimum, so handles cannot be dragged back into empty space.
        /// </summary>
        public void SetMinimums()
        {
            // Needs both the measured view and a bitmap, so it is called from SetBitmap and from
            // the layout callback; whichever comes second does the work.
            if (DisplayImageViewSize != null && CurrentBitmap != null)
            {
                float WidthScale = (float)CurrentBitmap.Width / DisplayImageViewSize.Width;
                float HeightScale = (float)CurrentBitmap.Height / DisplayImageViewSize.Height;

                float USEScale = 0f;

                if (WidthScale < HeightScale)
                {
                    USEScale = HeightScale;
                }
                else
                {
                    USEScale = WidthScale;
                }

                int NewImageHeight = (int)(CurrentBitmap.Height / USEScale);
                int NewImageWidth = (int)(CurrentBitmap.Width / USEScale);

                int SideMinWidth = (DisplayImageViewSize.Width - NewImageWidth) / 2;
                int VertMinHeight = (DisplayImageViewSize.Height - NewImageHeight) / 2;

                // Each listener uses only the value for its own axis and snaps its shade to that
                // minimum plus the handle's thickness, which also undoes any earlier drag.
                Left_DTL.SetMinimums(VertMinHeight, SideMinWidth);
                Right_DTL.SetMinimums(VertMinHeight, SideMinWidth);
                Top_DTL.SetMinimums(VertMinHeight, SideMinWidth);
                Bottom_DTL.SetMinimums(VertMinHeight, SideMinWidth);

                ImageDrawnSize = new Android.Util.Size(NewImageWidth, NewImageHeight);
                MinSize = new Android.Util.Size(SideMinWidth, VertMinHeight);
            }
        }

        public void GetDimension()
        {
            // Before a bitmap is set and measured there is nothing to turn into pixels, so the
            // rectangle is empty and a crop is refused.
            if (MinSize == null)
            {
                CropRect = new Android.Graphics.Rect(0, 0, 0, 0);
                return;
            }

            // A shade's size includes its handle and the empty band beside the image, so
            // subtracting both leaves how far the shade covers the image itself, in view pixels.
            int ShadeLeftSize = AldevanLayout.GetLayoutParamsSize(LeftShade_V).Value.Width - (LeftDrag_V.Width + MinSize.Width);
            int ShadeTopSize = AldevanLayout.GetLayoutParamsSize(TopShade_V).Value.Height - (TopDrag_V.Height + MinSize.Height);
            int ShadeRightSize = AldevanLayout.GetLayoutParamsSize(RightShade_V).Value.Width - (RightDrag_V.Width + MinSize.Width);
            int ShadeBottomSize = AldevanLayout.GetLayoutParamsSize(BottomShade_V).Value.Height - (BottomDrag_V.Height + MinSize.Height);

            // Scales view pixels to bitmap pixels by the ratio of bitmap size to drawn size.
            // Example: a 1000x500 drawn size for a 2000x1000 bitmap, with a left shade of 100,
            // handle 20 and band 0, gives 80 view pixels, so 160 bitmap pixels are cut from the
            // left.
            int ShadeLeftPixelCount = (int)((float)ShadeLeftSize / ImageDrawnSize.Width * CurrentBitmap.Width);
            int ShadeTopPixelCount = (int)((float)ShadeTopSize / ImageDrawnSize.Height * CurrentBitmap.Height);
            int ShadeRightPixelCount = (int)((float)ShadeRightSize / ImageDrawnSize.Width * CurrentBitmap.Width);
            int ShadeBottomPixelCount = (int)((float)ShadeBottomSize / ImageDrawnSize.Height * CurrentBitmap.Height);

            // Right and bottom counts are distances from the far edges, so both are subtracted
            // from the full size; the rectangle's right ends at width minus the right count and
            // its bottom at height minus the bottom count.
            int UseWidth = CurrentBitmap.Width - ShadeRightPixelCount - ShadeLeftPixelCount;
            int UseHeight = CurrentBitmap.Height - ShadeBottomPixelCount - ShadeTopPixelCount;

            CropRect = new Android.Graphics.Rect(ShadeLeftPixelCount, ShadeTopPixelCount, ShadeLeftPixelCount + UseWidth, ShadeTopPixelCount + UseHeight);

            UpdateStatus();
        }

        public void UpdateStatus()
        {
            Status_TV.Text = "(" + CropRect.Left.ToString() + ", " + CropRect.Top.ToString() + ") to (" + CropRect.Right.ToString() + ", " + CropRect.Bottom.ToString() + ")";

            // Red marks a rectangle that Crop_IV_Click would refuse.
            if (CropRect.Width() > 0 && CropRect.Height() > 0)
            {
                Status_TV.SetTextColor(Android.Graphics.Color.White);
            }
            else
            {
                Status_TV.SetTextColor(Android.Graphics.Color.Red);
            }
        }

        /// <summary>
        /// Touch handler for one edge handle. It resizes the paired shade view, whose layout size
        /// places the handle, and after every event asks the owning fragment to recompute the crop
        /// rectangle.
        /// </summary>
        public class DragTouchListener : Java.Lang.Object, View.IOnTouchListener
        {
            public enum MoveDirection { Down, Right, Up, Left, None }

            MoveDirection Direction;
            View Drag_V;
            View Shade_V;
            Fragment Owner_F;

            /// <summary>
            /// TouchStart and TouchTranslate are in the handle's own coordinates and are only
            /// recorded; the resize uses TouchDelta, the change in screen position since the
            /// previous event.
            /// </summary>
            float TouchStartX = 0;
            float TouchStartY = 0;

            float TouchTranslateX = 0;
            float TouchTranslateY = 0;

            float LastTouchX = 0;
            float LastTouchY = 0;

            float TouchDeltaX = 0;
            float TouchDeltaY = 0;

            /// <summary>
            /// Max values come from the container size; Min values are the empty bands passed in by
            /// the fragment's SetMinimums and stay zero until it runs.
            /// </summary>
            int MaxHeight = 0;
            int MaxWidth = 0;

            int MinHeight = 0;
            int MinWidth = 0;

            /// <summary>
            /// Stores the bands and snaps the shade to its smallest size, band plus handle
            /// thickness, along this listener's axis.
            /// </summary>
            public void SetMinimums(int minHeight, int minWidth)
            {
                MinHeight = minHeight;
                MinWidth = minWidth;

                if (Direction == MoveDirection.Down || Direction == MoveDirection.Up)
                {
                    Shade_V.LayoutParameters = AldevanLayout.LinearLayoutParams(AldevanLayout.MatchParent, MinHeight + Drag_V.Height);
                }
                else
                {
                    Shade_V.LayoutParameters = AldevanLayout.LinearLayoutParams(MinWidth + Drag_V.Width, AldevanLayout.MatchParent);
                }
            }

            /// <summary>
            /// Stores the bounds only; the shade is not sized until SetMinimums is called.
            /// </summary>
            public DragTouchListener(View drag_v, View shade_v, Fragment owner, MoveDirection dir, int maxWidth, int maxHeight)
            {
                Direction = dir;
                Drag_V = drag_v;
                Shade_V = shade_v;
                Owner_F = owner;

                MaxWidth = maxWidth;
                MaxHeight = maxHeight;

            }

            public bool OnTouch(View v, MotionEvent e)
            {
                switch (e.Action)
                {
                    // Deltas are cleared here, and LastTouch is still updated at the end of this
                    // call, so the first Move measures from the touch-down point.
                    case MotionEventActions.Down:
                        TouchStartX = e.GetX();
                        TouchStartY = e.GetY();

                        TouchDeltaX = 0;
                        TouchDeltaY = 0;
                        break;
                    case MotionEventActions.Move:
                        TouchTranslateX = e.GetX() - TouchStartX;
                        TouchTranslateY = e.GetY() - TouchStartY;

                        // Uses movement since the last event, not since touch down. Shade_V's
                        // measured size already includes earlier moves, so adding the total travel
                        // would count it twice. Screen coordinates are used, since the handle
                        // itself moves with the shade.
                        TouchDeltaX = e.RawX - LastTouchX;
                        TouchDeltaY = e.RawY - LastTouchY;

                        Android.Util.Log.Info("Drag Touch Listener", TouchDeltaY.ToString());

                        // Down and Right grow the shade as the finger moves down or right; Up and
                        // Left grow it as the finger moves up or left, hence the subtracted delta.
                        // Each new size is clamped to at least handle plus band and at most
                        // container minus handle.
                        switch (Direction)
                        {
                            case MoveDirection.Down:

                                // Example: container height 1000, handle 20 and band 250 give a
                                // range of 270 to 980; a shade of 300 dragged down by 700 stops at
                                // 980.
                                Shade_V.LayoutParameters = AldevanLayout.LinearLayoutParams(AldevanLayout.MatchParent, Math.Min(Math.Max((int)(Shade_V.Height + TouchDeltaY), Drag_V.Height + MinHeight), MaxHeight - Drag_V.Height));

                                break;
                            case MoveDirection.Up:

                                Shade_V.LayoutParameters = AldevanLayout.LinearLayoutParams(AldevanLayout.MatchParent, Math.Min(Math.Max((int)(Shade_V.Height - TouchDeltaY), Drag_V.Height + MinHeight), MaxHeight - Drag_V.Height));

                                break;
                            case MoveDirection.Right:

                                Shade_V.LayoutParameters = AldevanLayout.LinearLayoutParams(Math.Min(Math.Max((int)(Shade_V.Width + TouchDeltaX), Drag_V.Width + MinWidth), MaxWidth - Drag_V.Width), AldevanLayout.MatchParent);

                                break;
                            case MoveDirection.Left:

                                Shade_V.LayoutParameters = AldevanLayout.LinearLayoutParams(Math.Min(Math.Max((int)(Shade_V.Width - TouchDeltaX), Drag_V.Width + MinWidth), MaxWidth - Drag_V.Width), AldevanLayout.MatchParent);

                                break;
                        }

                        break;
                    case MotionEventActions.Up:
                        break;
                }

                (Owner_F as AldevanImageCropFragment).GetDimension();

                LastTouchX = e.RawX;
                LastTouchY = e.RawY;

                // Returning true consumes the Down event, which Android requires for the rest of
                // the gesture to reach this listener.
                return true;
            }
        }
    }
}
