/*
 * Lets the user crop a bitmap by typing or sliding four margins, each a pixel count measured
 * inward from one edge of the bitmap, then raises CropDone with the cut-out bitmap. Each SeekBar
 * and EditText pair shares one margin field: slider moves update the field and the text at once,
 * while typed values are applied, clamped, when the text box loses focus. A darkened copy of the
 * bitmap showing the margins is drawn into a child zoom fragment when SetBitmap runs or the update
 * button is pressed, not on each change. The crop always reads from the undarkened original.
 */
using Android.App;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using System;
using VelnoTor;

namespace CustomControls.AldevanFragments
{
    public class AldevanImageCropPrecisionFragment : Fragment
    {
        static string TAG_AldevanImageZoomFragment = "TAG_AldevanImageZoomFragment";

        /// <summary>
        /// CurrentBitmap is the bitmap handed to SetBitmap; PreviewCropBitmap is a separate mutable
        /// copy with the margins darkened, also handed to the zoom fragment. This fragment recycles
        /// both, the preview on every refresh.
        /// </summary>
        public Android.Graphics.Bitmap CurrentBitmap = null;
        public Android.Graphics.Bitmap PreviewCropBitmap = null;

        AldevanImageZoomFragment ZoomIV_NIZF;
        SeekBar Left_SB;
        SeekBar Top_SB;
        SeekBar Right_SB;
        SeekBar Bottom_SB;

        EditText Left_ET;
        EditText Top_ET;
        EditText Right_ET;
        EditText Bottom_ET;

        Button Update_B;
        Button Crop_B;

        TextView Status_TV;

        /// <summary>
        /// Margins in bitmap pixels, each counted inward from its own edge: CropRight from the
        /// right edge and CropBottom from the bottom, not as coordinates.
        /// </summary>
        int CropLeft = 0;
        int CropTop = 0;
        int CropRight = 0;
        int CropBottom = 0;

        public event EventHandler<Android.Graphics.Bitmap> CropDone;

        #region Life Cycle

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            return inflater.Inflate(Resource.Layout.aldevan_image_crop_precision_fragment, container, false);
        }

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);

            Left_SB = view.FindViewById<SeekBar>(Resource.Id.NICPF_Left_SB);
            Top_SB = view.FindViewById<SeekBar>(Resource.Id.NICPF_Top_SB);
            Right_SB = view.FindViewById<SeekBar>(Resource.Id.NICPF_Right_SB);
            Bottom_SB = view.FindViewById<SeekBar>(Resource.Id.NICPF_Bottom_SB);

            Left_SB.ProgressChanged += Crop_SB_ProgressChanged;
            Top_SB.ProgressChanged += Crop_SB_ProgressChanged;
            Right_SB.ProgressChanged += Crop_SB_ProgressChanged;
            Bottom_SB.ProgressChanged += Crop_SB_ProgressChanged;

            Left_ET = view.FindViewById<EditText>(Resource.Id.NICPF_Left_ET);
            Top_ET = view.FindViewById<EditText>(Resource.Id.NICPF_Top_ET);
            Right_ET = view.FindViewById<EditText>(Resource.Id.NICPF_Right_ET);
            Bottom_ET = view.FindViewById<EditText>(Resource.Id.NICPF_Bottom_ET);

            Left_ET.FocusChange += Crop_ET_FocusChange;
            Top_ET.FocusChange += Crop_ET_FocusChange;
            Right_ET.FocusChange += Crop_ET_FocusChange;
            Bottom_ET.FocusChange += Crop_ET_FocusChange;

            Update_B = view.FindViewById<Button>(Resource.Id.NICPF_Update_B);
            Crop_B = view.FindViewById<Button>(Resource.Id.NICPF_Crop_B);

            Update_B.Click += Update_B_Click;
            Crop_B.Click += Crop_B_Click;

            Status_TV = view.FindViewById<TextView>(Resource.Id.NICPF_Status_TV);

            // Looks up the zoom fragment by tag first, so a child restored by the child fragment
            // manager after recreation is reused rather than added a second time.
            ZoomIV_NIZF = ChildFragmentManager.FindFragmentByTag(TAG_AldevanImageZoomFragment) as AldevanImageZoomFragment;

            if (ZoomIV_NIZF == null)
            {
                ZoomIV_NIZF = new AldevanImageZoomFragment();

                ChildFragmentManager
                    .BeginTransaction()
                    .Add(Resource.Id.NICPF_ZoomIV_FL, ZoomIV_NIZF, TAG_AldevanImageZoomFragment)
                    .Commit();
            }

            // Refills the controls from the stored margins when a bitmap is already held, as when
            // the view is rebuilt for an instance that kept its fields; with no bitmap it does
            // nothing.
            SetUpUI();
        }

        #endregion

        #region Listeners and Events

        private void Crop_B_Click(object sender, EventArgs e)
        {
            // Uses the margins as they are now, even if the preview has not been refreshed since
            // they changed.
            var CroppedRect = GetCroppedRect();

            if (CroppedRect.Width() > 0 && CroppedRect.Height() > 0)
            {
                // Cuts from the original bitmap, not the darkened preview.
                var NewBM = Android.Graphics.Bitmap.CreateBitmap(CurrentBitmap, CroppedRect.Left, CroppedRect.Top, CroppedRect.Width(), CroppedRect.Height());

                CropDone?.Invoke(this, NewBM);
            }
            else
            {
                Toast.MakeText(Activity, "The width and height of the cropped section must be valid", ToastLength.Short).Show();
            }
        }

        private void Update_B_Click(object sender, EventArgs e)
        {
            if (CurrentBitmap != null)
            {
                UpdatePreviewBitmap();
            }
        }

        /// <summary>
        /// Fires on both gaining and losing focus; only losing focus applies the value, so typing
        /// alone changes nothing.
        /// </summary>
        private void Crop_ET_FocusChange(object sender, View.FocusChangeEventArgs e)
        {
            var EditText = sender as EditText;

            int UseValue = 0;

            try
            {
                // Text that is empty or not a whole number reads as 0.
                UseValue = Convert.ToInt32(EditText.Text);
            }
            catch
            {
                UseValue = 0;
            }

            if (CurrentBitmap == null)
            {
                UseValue = 0;
            }

            if (!e.HasFocus && CurrentBitmap != null)
            {
                // Each margin is clamped from 0 up to the bitmap's width or height on its axis.
                // Example: with a 1000-pixel-wide bitmap and a left margin of 0, typing 1500 sets
                // the margin and slider to 1000, and the resulting progress change writes 1000
                // back into the box.
                if (EditText.Equals(Left_ET))
                {
                    if (UseValue > CurrentBitmap.Width)
                        UseValue = CurrentBitmap.Width;
                    else if (UseValue < 0)
                        UseValue = 0;

                    CropLeft = UseValue;
                    Left_SB.Progress = UseValue;
                }
                else if (EditText.Equals(Top_ET))
                {
                    if (UseValue > CurrentBitmap.Height)
                        UseValue = CurrentBitmap.Height;
                    else if (UseValue < 0)
                        UseValue = 0;

                    CropTop = UseValue;
                    Top_SB.Progress = UseValue;
                }
                else if (EditText.Equals(Right_ET))
                {
                    if (UseValue > CurrentBitmap.Width)
                        UseValue = CurrentBitmap.Width;
                    else if (UseValue < 0)
                        UseValue = 0;

                    CropRight = UseValue;
                    Right_SB.Progress = UseValue;
                }
                else if (EditText.Equals(Bottom_ET))
                {
                    if (UseValue > CurrentBitmap.Height)
                        UseValue = CurrentBitmap.Height;
                    else if (UseValue < 0)
                        UseValue = 0;

                    CropBottom = UseValue;
                    Bottom_SB.Progress = UseValue;
                }
            }
        }

        /// <summary>
        /// Handles both user drags and Progress set from code, keeping the margin field and its
        /// text box equal to the slider, whose Max from SetUpUI bounds the value.
        /// </summary>
        private void Crop_SB_ProgressChanged(object sender, SeekBar.ProgressChangedEventArgs e)
        {
            var SeekBar = sender as SeekBar;

            if (SeekBar.Equals(Left_SB))
            {
                CropLeft = Left_SB.Progress;
                Left_ET.Text = Left_SB.Progress.ToString();
            }
            else if (SeekBar.Equals(Top_SB))
            {
                CropTop = Top_SB.Progress;
                Top_ET.Text = Top_SB.Progress.ToString();
            }
            else if (SeekBar.Equals(Right_SB))
            {
                CropRight = Right_SB.Progress;
                Right_ET.Text = Right_SB.Progress.ToString();
            }
            else if (SeekBar.Equals(Bottom_SB))
            {
                CropBottom = Bottom_SB.Progress;
                Bottom_ET.Text = Bottom_SB.Progress.ToString();
            }
        }

        #endregion

        #region Actions and Functions

        /// <summary>
        /// Each Max is set before its Progress, so a progress above the old maximum is not cut down
        /// to it.
        /// </summary>
        private void SetUpUI()
        {
            if (CurrentBitmap != null)
            {
                Left_SB.Max = CurrentBitmap.Width;
                Top_SB.Max = CurrentBitmap.Height;
                Right_SB.Max = CurrentBitmap.Width;
                Bottom_SB.Max = CurrentBitmap.Height;

                Left_SB.Progress = CropLeft;
                Top_SB.Progress = CropTop;
                Right_SB.Progress = CropRight;
                Bottom_SB.Progress = CropBottom;

                Left_ET.Text = CropLeft.ToString();
                Top_ET.Text = CropTop.ToString();
                Right_ET.Text = CropRight.ToString();
                Bottom_ET.Text = CropBottom.ToString();
            }
        }

        /// <summary>
        /// Must be called after OnViewCreated with a non-null bitmap, since the preview copies it
        /// and writes to the status text and zoom fragment. Margins carry over from the previous
        /// bitmap; SetUpUI then resets the slider ranges to the new size.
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

            UpdatePreviewBitmap();

            SetUpUI();
        }

        /// <summary>
        /// Recycles both the original and the preview, with a full collection after each.
        /// </summary>
        public void CleanUpMemory()
        {
            if (CurrentBitmap != null)
            {
                CurrentBitmap.Recycle();
                CurrentBitmap = null;
            }

            System.GC.Collect(System.GC.MaxGeneration, GCCollectionMode.Default, true);

            if (PreviewCropBitmap != null)
            {
                PreviewCropBitmap.Recycle();
                PreviewCropBitmap = null;
            }

            System.GC.Collect(System.GC.MaxGeneration, GCCollectionMode.Default, true);
        }

        /// <summary>
        /// Redraws the preview from the current margins: copies the original, dims the four margin
        /// bands with translucent black, reports the cropped size and hands the copy to the zoom
        /// fragment.
        /// </summary>
        public void UpdatePreviewBitmap()
        {
            if (PreviewCropBitmap != null)
            {
                PreviewCropBitmap.Recycle();
                PreviewCropBitmap = null;
            }

            System.GC.Collect(System.GC.MaxGeneration, GCCollectionMode.Default, true);

            // Alpha 100 of 255 keeps the bands translucent so the cut-away image stays visible
            // beneath. The join and cap settings only affect strokes, and the style is switched to
            // fill below.
            Android.Graphics.Paint Paint = new Android.Graphics.Paint();
            Paint.AntiAlias = true;
            Paint.Dither = true;
            Paint.Color = Android.Graphics.Color.Black;
            Paint.SetStyle(Android.Graphics.Paint.Style.Stroke);
            Paint.StrokeJoin = Android.Graphics.Paint.Join.Round;
            Paint.StrokeCap = Android.Graphics.Paint.Cap.Round;
            Paint.SetXfermode(null);
            Paint.Alpha = 100;

            //Fill
            Paint.SetStyle(Android.Graphics.Paint.Style.Fill);

            // The copy is made mutable because a Canvas can only draw into a mutable bitmap;
            // drawing on it leaves CurrentBitmap as it was for the crop.
            PreviewCropBitmap = CurrentBitmap.Copy(CurrentBitmap.GetConfig(), true);
            Android.Graphics.Canvas Canvas = new Android.Graphics.Canvas(PreviewCropBitmap);

            Canvas.Save();
            // Top, left, right and bottom bands in that order, with right and bottom measured back
            // from the far edges. Where two bands meet at a corner the area is painted twice and
            // looks darker.
            Canvas.DrawRect(new Android.Graphics.Rect(0, 0, PreviewCropBitmap.Width, CropTop), Paint);
            Canvas.DrawRect(new Android.Graphics.Rect(0, 0, CropLeft, PreviewCropBitmap.Height), Paint);
            Canvas.DrawRect(new Android.Graphics.Rect(PreviewCropBitmap.Width - CropRight, 0, PreviewCropBitmap.Width, PreviewCropBitmap.Height), Paint);
            Canvas.DrawRect(new Android.Graphics.Rect(0, PreviewCropBitmap.Height - CropBottom, PreviewCropBitmap.Width, PreviewCropBitmap.Height), Paint);
            Canvas.Restore();

            var CroppedRect = GetCroppedRect();

            // Reports only the size; when margins overlap this can read zero or a negative number.
            Status_TV.Text = CroppedRect.Width().ToString() + "px x " + CroppedRect.Height().ToString() + "px";

            ZoomIV_NIZF.SetBitmap(PreviewCropBitmap, false);
        }

        /// <summary>
        /// Example: a 1000x800 bitmap with left 100, top 50, right 200 and bottom 0 gives the
        /// rectangle (100,50)-(800,800), which is 700x750. If the margins add up past the size, the
        /// width or height is zero or less, as it is with no bitmap.
        /// </summary>
        private Android.Graphics.Rect GetCroppedRect()
        {
            if (CurrentBitmap == null)
            {
                return new Android.Graphics.Rect(0, 0, 0, 0);
            }

            return new Android.Graphics.Rect(CropLeft, CropTop, CurrentBitmap.Width - CropRight, CurrentBitmap.Height - CropBottom);
        }
        #endregion


    }
}
