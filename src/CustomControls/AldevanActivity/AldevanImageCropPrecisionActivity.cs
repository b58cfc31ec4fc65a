/*
 * Lets the user crop a bitmap precisely, passing images through fixed PNG files in a temp
 * workspace folder rather than through the intent itself. On creation the activity wires up the
 * layout's crop fragment, then decodes original.png on a background task and hands it to the
 * fragment. When the fragment raises CropDone, the cropped bitmap is written to
 * precision_cropped.png, its absolute path becomes the result extra under the same key, and the
 * activity finishes. The progress bar and the orientation lock and unlock calls bracket both
 * background steps.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Graphics;
using Android.Views;
using CustomControls.AldevanFragments;
using CustomControls.AldevanLib;
using Android.Widget;
using VelnoTor;

namespace CustomControls.AldevanActivity
{
    [Activity(Label = "AldevanImageCropPrecisionActivity")]
    public class AldevanImageCropPrecisionActivity : Activity
    {
        /// <summary>
        /// Name of the temp subfolder that holds both original.png and precision_cropped.png; every
        /// static helper below resolves its file inside it.
        /// </summary>
        public const string WORKSPACE_FOLDER = "NICPA_WKSP";
        public const string INTENT_BITMAP_KEY = "AldevanImageCropPrecisionActivity_INTENT_BITMAP_KEY";

        private AldevanImageCropPrecisionFragment Crop_NICPF;
        private ProgressBar Loading_PB;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            RequestWindowFeature(WindowFeatures.NoTitle);
            SetContentView(Resource.Layout.aldevan_image_crop_precision_activity);

            Crop_NICPF = (AldevanImageCropPrecisionFragment)FragmentManager.FindFragmentById(Resource.Id.NICPA_Crop_NICPF);
            // The crop result arrives only through this event; the handler saves it and ends the
            // activity.
            Crop_NICPF.CropDone += Crop_NICPF_CropDone;

            Loading_PB = (ProgressBar)FindViewById(Resource.Id.NICPA_Loading_PB);

            LoadFromIntent();
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            // Runs after base.OnDestroy, so the fragment's cleanup happens on every destruction,
            // including rotations that are not blocked by the lock.
            Crop_NICPF.CleanUpMemory();
        }

        /// <summary>
        /// Each method that passes true here passes false once its background task has been
        /// awaited.
        /// </summary>
        private void ActivityLoading(bool isloading)
        {
            if (isloading)
            {
                Loading_PB.Visibility = ViewStates.Visible;
                AldevanLayout.LockDeviceOrientation(this);
            }
            else
            {
                Loading_PB.Visibility = ViewStates.Gone;
                AldevanLayout.UnlockDeviceOrientation(this);
            }
        }

        public async void LoadFromIntent()
        {
            ActivityLoading(true);

            Bitmap bitmap = null;

            // Runs off the UI thread. The extra's value is never used, only its presence, and the
            // file read is always original.png. If the intent, the extra or the file is missing,
            // bitmap stays null.
            Task loadTask = new Task(() =>
            {
                if (Intent != null)
                {
                    string bitmapName = Intent.GetStringExtra(INTENT_BITMAP_KEY);
                    if (bitmapName != null)
                    {
                        bitmap = GetOriginalBitmapInLocalStorage(this);
                    }
                }
            });

            loadTask.Start();
            await loadTask;

            // The code resumes on the UI context after the await, where the fragment can be
            // touched. A null bitmap leaves the fragment as it was, but the loading state is still
            // cleared.
            if (bitmap != null)
            {
                Crop_NICPF.SetBitmap(bitmap);
            }

            ActivityLoading(false);
        }

        #region SAVE_BITMAP_FILE
        /// <summary>
        /// Sauvegarde le bitmap dans le file. 
        /// </summary>
        /// <param name="bitmap">Bitmap to save</param>
        /// <returns>le chemin du file absolu</returns>
        public static string SaveOriginalBitmapInLocalStorageAndGetName(Activity activity, Bitmap bitmap)
        {
            // Writes to a fixed name, so each save replaces the previous original and the
            // workspace holds at most one.
            Java.IO.File temp = AldevanFile.GetTempFolder(activity, WORKSPACE_FOLDER);
            Java.IO.File myFile = new Java.IO.File(temp, "original.png");

            AldevanBitmap.SaveBitmapToFile(myFile, bitmap);

            return myFile.AbsolutePath;
        }

        /// <summary>
        /// Retourne le bitmap sauvegarder en original.png dans le file courant. 
        /// </summary>
        /// <returns>null if not exist</returns>
        public static Bitmap GetOriginalBitmapInLocalStorage(Activity activity)
        {
            Java.IO.File temp = AldevanFile.GetTempFolder(activity, WORKSPACE_FOLDER);
            Java.IO.File myFile = new Java.IO.File(temp, "original.png");

            // Returns null when nothing has been saved yet, which LoadFromIntent treats as nothing
            // to show.
            if (myFile.Exists())
            {
                return BitmapFactory.DecodeFile(myFile.AbsolutePath);
            }
            return null;
        }
        /// <summary>
        /// Sauvegarde le bitmap dans le file. 
        /// </summary>
        /// <param name="bitmap">Bitmap to save</param>
        /// <returns>le chemin du file absolu</returns>
        public static string SaveCroppedBitmapInLocalStorageAndGetName(Activity activity, Bitmap bitmap)
        {
            Java.IO.File temp = AldevanFile.GetTempFolder(activity, WORKSPACE_FOLDER);
            Java.IO.File myFile = new Java.IO.File(temp, "precision_cropped.png");

            AldevanBitmap.SaveBitmapToFile(myFile, bitmap);

            return myFile.AbsolutePath;
        }

        /// <summary>
        /// Retourne le bitmap sauvegarder en precision_cropped.png dans le file courant. 
        /// </summary>
        /// <returns>null if not exist</returns>
        public static Bitmap GetCroppedBitmapInLocalStorage(Activity activity)
        {
            Java.IO.File temp = AldevanFile.GetTempFolder(activity, WORKSPACE_FOLDER);
            Java.IO.File myFile = new Java.IO.File(temp, "precision_cropped.png");

            if (myFile.Exists())
            {
                return BitmapFactory.DecodeFile(myFile.AbsolutePath);
            }
            return null;
        }
        #endregion

        private async void Crop_NICPF_CropDone(object sender, Bitmap e)
        {
            ActivityLoading(true);
            Intent myIntent = new Intent();

            // Both the save and SetResult run on the background task. The result intent carries
            // the absolute path of precision_cropped.png under the same key that the input used.
            Task saveBitmapTask = new Task(() =>
            {
                string bitmapName = SaveCroppedBitmapInLocalStorageAndGetName(this, e);
                myIntent.PutExtra(INTENT_BITMAP_KEY, bitmapName);

                SetResult(Result.Ok, myIntent);
            });

            saveBitmapTask.Start();
            await saveBitmapTask;

            // Finish is reached only after the save task completes, so the result is already set.
            // ActivityLoading(false) then still restores the progress bar and the orientation
            // while the activity closes.
            Finish();
            ActivityLoading(false);
        }
    }
}
