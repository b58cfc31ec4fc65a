/*
 * Runs the main screen, which opens an image, sends it to one of two crop screens and saves the
 * cropped result. Two bitmaps are held: CurrentBitmap, the picked image, and CropBitmap, the
 * latest crop, each mirrored to a file in a temporary workspace folder so it can be rebuilt after
 * being recycled. A crop button saves CurrentBitmap for its crop screen, starts that screen and
 * recycles both bitmaps. OnActivityResult stores the new crop, and ReloadImages decodes whatever
 * is missing and shows the crop, or else the original. Slow steps run on worker tasks while
 * ActivityLoading holds the busy state.
 */
using System;
using System.Threading.Tasks;

using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;

using CustomControls.AldevanLib;
using CustomControls.AldevanDialogs;
using CustomControls.AldevanActivity;

using VelnoTor;

using Java.IO;

namespace ImageCrop
{
    [Activity(Label = "Image Crop", MainLauncher = true)]
    public class MainActivity : Activity
    {
        /// <summary>
        /// Request codes for the two crop screens; OnActivityResult branches on them, so they must
        /// stay distinct from each other and from the image picker's PICK_IMAGE_REQUEST.
        /// </summary>
        private const int IMAGE_CROP_RESULT = 200;
        private const int IMAGE_PRECISIONCROP_RESULT = 201;

        /// <summary>
        /// Name of the temporary workspace folder; the latest crop and the picked original are kept
        /// there under the two file names below.
        /// </summary>
        private const string IMAGECROP_WKSP = "ImageCrop_WKSP";
        private const string IMAGECROP_LASTIMAGE = "ImageCropLastImage.png";
        private const string IMAGECROP_ORIGINALIMAGE = "ImageCropOriginalImage.png";

        /// <summary>
        /// Folder in external storage that the Save button writes into.
        /// </summary>
        private const string IMAGECROP_SAVE = "Image Crop";

        /// <summary>
        /// Set by ReloadImages, which OnCreate calls with both flags, so all three are set once
        /// that first task has run.
        /// </summary>
        File ImageCrop_WKSP_Folder = null;
        File LastImageFile = null;
        File OriginalImageFile = null;

        /// <summary>
        /// Null means not loaded; ReloadImages fills a null one from its workspace file.
        /// </summary>
        Bitmap CurrentBitmap;
        Bitmap CropBitmap;

        ImageButton OpenImage_IB;
        ImageButton SaveImage_IB;
        ImageButton CropSimple_IB;
        ImageButton CropPrecision_IB;
        ImageView Display_IV;
        ProgressBar Loading_PB;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            SetContentView(Resource.Layout.Main);

            OpenImage_IB = FindViewById<ImageButton>(Resource.Id.ImageCrop_OpenImage_IB);
            SaveImage_IB = FindViewById<ImageButton>(Resource.Id.ImageCrop_SaveImage_IB);
            Display_IV = FindViewById<ImageView>(Resource.Id.ImageCrop_Display_IV);
            Loading_PB = FindViewById<ProgressBar>(Resource.Id.ImageCrop_Loading_PB);
            CropPrecision_IB = FindViewById<ImageButton>(Resource.Id.ImageCrop_CropPrecision_IB);
            CropSimple_IB = FindViewById<ImageButton>(Resource.Id.ImageCrop_CropSimple_IB);

            OpenImage_IB.Click += OpenImage_IB_Click;
            SaveImage_IB.Click += SaveImage_IB_Click;
            CropSimple_IB.Click += CropSimple_IB_Click;
            CropPrecision_IB.Click += CropPrecision_IB_Click;
            ReloadImages(true, true);
        }
        protected override void OnResume()
        {
            base.OnResume();
        }
        protected override void OnPause()
        {
            base.OnPause();
        }
        protected override void OnDestroy()
        {
            base.OnDestroy();
            // The view is cleared before recycling so it never draws a recycled bitmap.
            Display_IV.SetImageBitmap(null);
            RecycleCropBitmap();
            RecycleCurrentBitmap();
        }

        /// <summary>
        /// Callers do not wait for this async void method. The worker decodes only the files asked
        /// for by the flags, and only when a file exists; a missing file leaves its field as it
        /// was. Fields flagged false are not reloaded but are still shown if set, and when both are
        /// null the view is left as it was.
        /// </summary>
        public async void ReloadImages(bool cropImage, bool currentImage)
        {
            ActivityLoading(true);

            var t = new Task(() =>
            {
                // The folder and file objects are rebuilt on every call.
                ImageCrop_WKSP_Folder = AldevanFile.GetTempFolder(this, IMAGECROP_WKSP);

                if (currentImage)
                {
                    OriginalImageFile = new File(ImageCrop_WKSP_Folder, IMAGECROP_ORIGINALIMAGE);
                    if (OriginalImageFile.Exists())
                    {
                        CurrentBitmap = BitmapFactory.DecodeFile(OriginalImageFile.AbsolutePath);
                    }
                }
                if (cropImage)
                {
                    LastImageFile = new File(ImageCrop_WKSP_Folder, IMAGECROP_LASTIMAGE);
                    if (LastImageFile.Exists())
                    {
                        CropBitmap = BitmapFactory.DecodeFile(LastImageFile.AbsolutePath);
                    }
                }
            });
            t.Start();
            await t;

            // The crop wins: when both bitmaps are set, only CropBitmap is shown.
            if (CurrentBitmap != null && CropBitmap == null)
            {
                Display_IV.SetImageBitmap(CurrentBitmap);
            }
            if (CropBitmap != null)
            {
                Display_IV.SetImageBitmap(CropBitmap);
            }
            ActivityLoading(false);
        }

        private async void CropPrecision_IB_Click(object sender, EventArgs e)
        {
            ActivityLoading(true);

            // With no image there is nothing to crop, and only a message is shown.
            if (CurrentBitmap != null)
            {
                // Cleared because the task below recycles both bitmaps the view could be drawing.
                Display_IV.SetImageBitmap(null);

                var t = new Task(() =>
                {
                    // The crop screen receives the image as a saved file path through its own save
                    // helper, not as a bitmap.
                    string bitmapPath = AldevanImageCropPrecisionActivity.SaveOriginalBitmapInLocalStorageAndGetName(this, CurrentBitmap);
                    
                    Intent i = new Intent(this, typeof(AldevanImageCropPrecisionActivity));
                    i.PutExtra(AldevanImageCropPrecisionActivity.INTENT_BITMAP_KEY, bitmapPath);
                    StartActivityForResult(i, IMAGE_PRECISIONCROP_RESULT);
                    
                    // Both bitmaps are freed while the crop screen is open. When it returns,
                    // OnActivityResult's final ReloadImages finds them null and decodes them back
                    // from the workspace.
                    RecycleCropBitmap();
                    RecycleCurrentBitmap();
                });
                t.Start();
                await t;
            }
            else
            {
                Toast.MakeText(this, "First you must select an image!", ToastLength.Long).Show();
            }
            ActivityLoading(false);
        }

        private async void CropSimple_IB_Click(object sender, EventArgs e)
        {
            ActivityLoading(true);

            if (CurrentBitmap != null)
            {
                Display_IV.SetImageBitmap(null);

                var t = new Task(() =>
                {
                    // Same flow as the precision crop, using the simple crop screen and
                    // IMAGE_CROP_RESULT.
                    string bitmapPath = AldevanImageCropActivity.SaveOriginalBitmapInLocalStorageAndGetName(this, CurrentBitmap);
                    
                    Intent i = new Intent(this, typeof(AldevanImageCropActivity));
                    i.PutExtra(AldevanImageCropActivity.INTENT_BITMAP_KEY, bitmapPath);
                    StartActivityForResult(i, IMAGE_CROP_RESULT);
                    
                    RecycleCropBitmap();
                    RecycleCurrentBitmap();
                });
                t.Start();
                await t;
            }
            else
            {
                Toast.MakeText(this, "First you must select an image!", ToastLength.Long).Show();
            }
            ActivityLoading(false);
        }

        private void SaveImage_IB_Click(object sender, EventArgs e)
        {
            ActivityLoading(true);

            // Only the crop is saved; right after a pick, that is a copy of the whole image.
            if (CropBitmap != null)
            {
                // A null folder means it could not be created; a folder that does not exist gets a
                // separate message.
                File saveFolder = AldevanFile.GetFolderInExternalStorageFolder(IMAGECROP_SAVE);
                if (saveFolder != null)
                {
                    if (saveFolder.Exists())
                    {
                        // Offers only .png; a null name does nothing.
                        AldevanDialogs.ShowSaveFileDialog(this, "Select File Name", "", new string[] { ".png" }, (s, fileName) =>
                        {
                            if (fileName != null)
                            {
                                File saveFile = new File(saveFolder, fileName);
                                // An existing file is replaced only after the user confirms;
                                // SaveBitmapToFile deletes and rewrites it.
                                if (saveFile.Exists())
                                {
                                    AldevanDialogs.AreYouSureToOverride(this, (ss, overrideYesNo) =>
                                    {
                                        if (overrideYesNo)
                                        {
                                            if (AldevanBitmap.SaveBitmapToFile(saveFile, CropBitmap))
                                            {
                                                Toast.MakeText(this, "File saved: " + saveFile.AbsolutePath, ToastLength.Long).Show();
                                            }
                                            else
                                            {
                                                Toast.MakeText(this, "Could not save file!", ToastLength.Long).Show();
                                            }
                                        }
                                    });
                                }
                                else if (AldevanBitmap.SaveBitmapToFile(saveFile, CropBitmap))
                                {
                                    Toast.MakeText(this, "File saved: " + saveFile.AbsolutePath, ToastLength.Long).Show();
                                }
                                else
                                {
                                    Toast.MakeText(this, "Could not save file!", ToastLength.Long).Show();
                                }
                            }
                        }, null);
                    }
                    else
                    {
                        Toast.MakeText(this, "Could not find save folder!", ToastLength.Long).Show();
                    }
                }
                else
                {
                    Toast.MakeText(this, "Could not create save folder!", ToastLength.Long).Show();
                }
            }
            else
            {
                Toast.MakeText(this, "You must select an image first!", ToastLength.Long).Show();
            }
            ActivityLoading(false);
        }

        private void OpenImage_IB_Click(object sender, EventArgs e)
        {
            AldevanFile.PickImageFromDevice(this);
        }

        /// <summary>
        /// Locking orientation keeps a rotation from recreating the activity while a worker task
        /// still writes into this instance's fields.
        /// </summary>
        private void ActivityLoading(bool isloading)
        {
            if (isloading)
            {
                Loading_PB.Visibility = ViewStates.Visible;

                CropPrecision_IB.Enabled = false;
                CropSimple_IB.Enabled = false;
                OpenImage_IB.Enabled = false;
                SaveImage_IB.Enabled = false;

                AldevanLayout.LockDeviceOrientation(this);
            }
            else
            {
                Loading_PB.Visibility = ViewStates.Gone;

                CropPrecision_IB.Enabled = true;
                CropSimple_IB.Enabled = true;
                OpenImage_IB.Enabled = true;
                SaveImage_IB.Enabled = true;

                AldevanLayout.UnlockDeviceOrientation(this);
            }
        }

        /// <summary>
        /// Handles three results: PICK_IMAGE_REQUEST is a picked image, the other two are crop
        /// screens. Any result clears the display, and the final ReloadImages call reloads from the
        /// workspace only the bitmaps that are still null.
        /// </summary>
        protected async override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);
            Display_IV.SetImageBitmap(null);

            if (requestCode == AldevanFile.PICK_IMAGE_REQUEST)
            {
                // A cancelled pick changes nothing; the final reload shows the bitmaps already
                // held.
                if (resultCode == Result.Ok)
                {
                    ActivityLoading(true);

                    var t = new Task(() =>
                    {
                        // Both old bitmaps are freed before the new image is decoded.
                        RecycleCurrentBitmap();
                        RecycleCropBitmap();

                        File bitmapFile = AldevanFile.GetFileFromIntent(this, data);
                        CurrentBitmap = BitmapFactory.DecodeFile(bitmapFile.AbsolutePath);

                        // A file that does not decode leaves the workspace as it was, and the
                        // reload below shows it again.
                        if (CurrentBitmap == null)
                        {
                            return;
                        }

                        // The crop starts as a mutable copy of the picked image, a separate
                        // object, so recycling one leaves the other usable. Before any crop, both
                        // workspace files hold the same picture.
                        CropBitmap = CurrentBitmap.Copy(CurrentBitmap.GetConfig(), true);

                        // Both are written to the workspace so they can be decoded again after the
                        // crop screens recycle them.
                        AldevanBitmap.SaveBitmapToFile(LastImageFile, CropBitmap);
                        AldevanBitmap.SaveBitmapToFile(OriginalImageFile, CurrentBitmap);
                    });
                    t.Start();
                    await t;
                }
            }
            else if (requestCode == IMAGE_CROP_RESULT)
            {
                if (resultCode == Result.Ok)
                {
                    ActivityLoading(true);

                    // The returned path only gates the read; the crop is read back through the
                    // crop screen's own helper. If that yields null, or the path is null, the
                    // reload below decodes the previous crop from LastImageFile.
                    string bitmapPath = data.GetStringExtra(AldevanImageCropActivity.INTENT_BITMAP_KEY);
                    if (bitmapPath != null)
                    {
                        var t = new Task(() =>
                        {
                            RecycleCropBitmap();
                            CropBitmap = AldevanImageCropActivity.GetCroppedBitmapInLocalStorage(this);
                            if (CropBitmap != null)
                            {
                                AldevanBitmap.SaveBitmapToFile(LastImageFile, CropBitmap);
                            }
                        });
                        t.Start();
                        await t;
                    }
                }
            }
            else if (requestCode == IMAGE_PRECISIONCROP_RESULT)
            {
                if (resultCode == Result.Ok)
                {
                    ActivityLoading(true);

                    // Same as the simple crop result, using the precision crop screen's key and
                    // helper.
                    string bitmapPath = data.GetStringExtra(AldevanImageCropPrecisionActivity.INTENT_BITMAP_KEY);
                    if (bitmapPath != null)
                    {
                        var t = new Task(() =>
                        {
                            RecycleCropBitmap();
                            CropBitmap = AldevanImageCropPrecisionActivity.GetCroppedBitmapInLocalStorage(this);
                            if (CropBitmap != null)
                            {
                                AldevanBitmap.SaveBitmapToFile(LastImageFile, CropBitmap);
                            }
                        });
                        t.Start();
                        await t;
                    }
                }
            }
            // The busy state is cleared here, and ReloadImages sets it again for its own task. The
            // flags reload only the bitmaps that are null: after a crop both were recycled, so a
            // cancelled crop reloads both, while a new crop reloads only the original.
            ActivityLoading(false);
            ReloadImages(CropBitmap == null, CurrentBitmap == null);
        }

        /// <summary>
        /// Frees the bitmap's pixel memory, clears the field so that ReloadImages treats it as
        /// missing, and forces a blocking collection of every generation. A bitmap that was already
        /// recycled is left in the field.
        /// </summary>
        public void RecycleCurrentBitmap()
        {
            if (CurrentBitmap != null)
            {
                if (!CurrentBitmap.IsRecycled)
                {
                    CurrentBitmap.Recycle();
                    CurrentBitmap = null;
                    GC.Collect(GC.MaxGeneration, GCCollectionMode.Default, true);
                }
            }
        }
        /// <summary>
        /// Same steps as RecycleCurrentBitmap, applied to CropBitmap.
        /// </summary>
        public void RecycleCropBitmap()
        {
            if (CropBitmap != null)
            {
                if (!CropBitmap.IsRecycled)
                {
                    CropBitmap.Recycle();
                    CropBitmap = null;
                    GC.Collect(GC.MaxGeneration, GCCollectionMode.Default, true);
                }
            }
        }
    }
}
