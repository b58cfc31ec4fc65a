/*
 * Hosts a crop fragment and passes bitmaps through two fixed PNG files, "original.png" and
 * "cropped.png", in a temp workspace folder. On create it finds the fragment and subscribes to its
 * CropDone event. If the launching intent carries the bitmap key, it decodes "original.png" on a
 * background task and hands the result to the fragment. When cropping finishes, the cropped bitmap
 * is written to "cropped.png", its path becomes the activity result under the same key, and the
 * activity finishes. A progress bar and an orientation lock cover each background step.
 */
using System;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Widget;
using static CustomControls.AldevanLib.AldevanBitmap;
using static CustomControls.AldevanLib.AldevanLayout;
using static CustomControls.AldevanLib.AldevanFile;
using VelnoTor;
namespace CustomControls.AldevanActivity
{
    [Activity(Label = "AldevanImageCropActivity")]
    public class AldevanImageCropActivity : Activity
    {
        /// <summary>
        /// Every static helper passes this folder name to GetTempFolder, so the original and
        /// cropped files sit side by side.
        /// </summary>
        public const string WORKSPACE_FOLDER = "NICA_WKSP";
        /// <summary>
        /// The same extra key is used in the launch intent and in the result intent.
        /// </summary>
        public const string INTENT_BITMAP_KEY = nameof(AldevanImageCropActivity) + "_INTENT_BITMAP_KEY";
        AldevanFragments.AldevanImageCropFragment Crop_NICF = null;
        ProgressBar Loading_PB;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            RequestWindowFeature(Android.Views.WindowFeatures.NoTitle);
            SetContentView(Resource.Layout.aldevan_image_crop_activity);

            // The fragment comes from the inflated layout, so this lookup must follow
            // SetContentView.
            Crop_NICF = FragmentManager.FindFragmentById<AldevanFragments.AldevanImageCropFragment>(Resource.Id.NICA_Crop_NICF);
            Crop_NICF.CropDone += Crop_NICF_CropDone;

            Loading_PB = FindViewById<ProgressBar>(Resource.Id.NICA_Loading_PB);

            // LoadFromIntent is async void, so OnCreate returns before the bitmap has been
            // decoded.
            LoadFromIntent();
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            Crop_NICF.CleanUpMemory();
        }

        /// <summary>
        /// Locking the orientation keeps a rotation from recreating the activity while a background
        /// task still holds references to it.
        /// </summary>
        void ActivityLoading(bool isloading)
        {
            if (isloading)
            {
                Loading_PB.Visibility = Android.Views.ViewStates.Visible;
                LockDeviceOrientation(this);
            }
            else
            {
                Loading_PB.Visibility = Android.Views.ViewStates.Gone;
                UnlockDeviceOrientation(this);
            }
        }

        public async void LoadFromIntent()
        {
            Bitmap bitmap = null;
            ActivityLoading(true);
            // Decoding runs off the UI thread; the captured bitmap variable is read only after the
            // await, back on the calling context.
            var t = new System.Threading.Tasks.Task(() =>
            {
                if (Intent != null)
                {
                    string name = Intent.GetStringExtra(INTENT_BITMAP_KEY);
                    // The extra's value is never used; only its presence triggers the load, and
                    // the bitmap always comes from "original.png".
                    if (name != null)
                    {
                        bitmap = GetOriginalBitmapInLocalStorage(this);
                    }
                }
            });
            t.Start();
            await t;

            // If there is no extra or no saved file, the fragment is left unchanged, but the
            // loading state is still cleared.
            if (bitmap != null)
            {
                Crop_NICF.SetBitmap(bitmap);
            }
            ActivityLoading(false);
        }

        /// <summary>
        /// Overwrites any earlier "original.png" and returns the file's absolute path.
        /// </summary>
        public static string SaveOriginalBitmapInLocalStorageAndGetName(Activity activity, Bitmap bitmap)
        {
            var tempFolder = GetTempFolder(activity, WORKSPACE_FOLDER);
            var fileLocation = new Java.IO.File(tempFolder, "original.png");
            SaveBitmapToFile(fileLocation, bitmap);
            return fileLocation.AbsolutePath;
        }

        /// <summary>
        /// Returns null when no original has been saved yet.
        /// </summary>
        public static Bitmap GetOriginalBitmapInLocalStorage(Activity activity)
        {
            var tempFolder = GetTempFolder(activity, WORKSPACE_FOLDER);
            var fileLocation = new Java.IO.File(tempFolder, "original.png");
            if (fileLocation.Exists())
            {
                return BitmapFactory.DecodeFile(fileLocation.AbsolutePath);
            }
            return null;
        }

        public static string SaveCroppedBitmapInLocalStorageAndGetName(Activity activity, Bitmap bitmap)
        {
            var tempFolder = GetTempFolder(activity, WORKSPACE_FOLDER);
            var fileLocation = new Java.IO.File(tempFolder, "cropped.png");
            SaveBitmapToFile(fileLocation, bitmap);
            return fileLocation.AbsolutePath;
        }

        public static Bitmap GetCroppedBitmapInLocalStorage(Activity activity)
        {
            var tempFolder = GetTempFolder(activity, WORKSPACE_FOLDER);
            var fileLocation = new Java.IO.File(tempFolder, "cropped.png");
            if (fileLocation.Exists())
            {
                return BitmapFactory.DecodeFile(fileLocation.AbsolutePath);
            }
            return null;
        }

        /// <summary>
        /// The save and SetResult run on a background task. Finish is called only after the await,
        /// so the result is in place before the activity closes.
        /// </summary>
        private async void Crop_NICF_CropDone(object sender, Bitmap e)
        {
            ActivityLoading(true);
            Intent myIntent = new Intent();
            var t = new System.Threading.Tasks.Task(() =>
            {
                string nameInLocalStorage = SaveCroppedBitmapInLocalStorageAndGetName(this, e);
                myIntent.PutExtra(INTENT_BITMAP_KEY, nameInLocalStorage);
                SetResult(Result.Ok, myIntent);
            });
            t.Start();
            await t;
            Finish();
            ActivityLoading(false);
        }
    }
}
