using System.IO;

using Android.App;
using Android.Content;

namespace CustomControls.AldevanLib
{
    /// <summary>
    /// File helpers: working folders in the app's cache and on external storage, and the image picker.
    /// </summary>
    public static class AldevanFile
    {
        /// <summary>
        /// The request code of the image picker; MainActivity.OnActivityResult reads the picked image
        /// under it.
        /// </summary>
        public const int PICK_IMAGE_REQUEST = 3;

        private const string PICKED_FOLDER = "AldevanFile_WKSP";
        private const string PICKED_FILE = "picked_image";

        /// <summary>
        /// The folder name in the activity's cache, made when it is missing.
        /// </summary>
        public static Java.IO.File GetTempFolder(Activity activity, string name)
        {
            Java.IO.File folder = new Java.IO.File(activity.CacheDir, name);
            if (!folder.Exists())
            {
                folder.Mkdirs();
            }
            return folder;
        }

        /// <summary>
        /// The folder name on external storage, made when it is missing; null when it can't be made.
        /// </summary>
        public static Java.IO.File GetFolderInExternalStorageFolder(string name)
        {
            Java.IO.File folder = new Java.IO.File(Android.OS.Environment.ExternalStorageDirectory, name);
            if (!folder.Exists() && !folder.Mkdirs())
            {
                return null;
            }
            return folder;
        }

        /// <summary>
        /// Opens the system's image picker; the result comes back with PICK_IMAGE_REQUEST.
        /// </summary>
        public static void PickImageFromDevice(Activity activity)
        {
            Intent intent = new Intent(Intent.ActionGetContent);
            intent.SetType("image/*");
            activity.StartActivityForResult(intent, PICK_IMAGE_REQUEST);
        }

        /// <summary>
        /// A picked image has no file path of its own, so its content is copied into a temp file.
        /// </summary>
        public static Java.IO.File GetFileFromIntent(Activity activity, Intent data)
        {
            Java.IO.File file = new Java.IO.File(GetTempFolder(activity, PICKED_FOLDER), PICKED_FILE);
            using (Stream input = activity.ContentResolver.OpenInputStream(data.Data))
            using (Stream output = new FileStream(file.AbsolutePath, FileMode.Create))
            {
                input.CopyTo(output);
            }
            return file;
        }

        /// <summary>
        /// The extension with its dot, as written (".png"); "" when there is none.
        /// </summary>
        public static string GetFileExtension(string path)
        {
            return Path.GetExtension(path);
        }
    }
}
