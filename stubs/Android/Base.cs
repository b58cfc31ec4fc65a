// Stand-in for Android's runtime, OS, content, text and util API (no Android runtime can be had here).
using System.Collections.Generic;
using System.IO;
using Android.StandIn;

namespace Android.Runtime
{
    public static class ResourceIdManager
    {
        /// <summary>There are no library resources to renumber here.</summary>
        public static void UpdateIdValues()
        {
        }
    }

    public class GeneratedEnumAttribute : System.Attribute
    {
    }
}

namespace Android.OS
{
    /// <summary>
    /// An empty class with no way to store values, unlike Android's Bundle.
    /// </summary>
    public class Bundle : Java.Lang.Object
    {
    }

    public static class Environment
    {
        public static Java.IO.File ExternalStorageDirectory => new Java.IO.File(Path.Combine(Device.Current.Folder, "sdcard"));
    }
}

namespace Android.Net
{
    public class Uri : Java.Lang.Object
    {
        public string Path { get; private set; }

        public static Uri FromFile(Java.IO.File file) => new Uri { Path = file.AbsolutePath };
    }
}

namespace Android.Content
{
    public class Context : Java.Lang.Object
    {
        public Java.IO.File CacheDir
        {
            get
            {
                // The cache path is named after the app's assembly, where Android names it after
                // the package.
                var dir = new Java.IO.File(Path.Combine(Device.Current.Folder, "data", GetType().Assembly.GetName().Name, "cache"));
                dir.Mkdirs();
                return dir;
            }
        }

        public ContentResolver ContentResolver { get; } = new ContentResolver();
    }

    public class ContentResolver : Java.Lang.Object
    {
        /// <summary>Only file Uris are served: the picker hands out files.</summary>
        public Stream OpenInputStream(Android.Net.Uri uri) => System.IO.File.OpenRead(uri.Path);
    }

    public class Intent : Java.Lang.Object
    {
        public const string ActionGetContent = "android.intent.action.GET_CONTENT";
        readonly Dictionary<string, string> extras = new Dictionary<string, string>();
        internal System.Type Component;

        public Intent()
        {
        }

        public Intent(Context context, System.Type type)
        {
            Component = type;
        }

        /// <summary>An intent with no activity type: the device treats it as the image picker.</summary>
        public Intent(string action)
        {
        }

        public Android.Net.Uri Data { get; set; }

        /// <summary>
        /// The MIME type is dropped, unlike Android's setType, which stores it on the intent and
        /// clears its data.
        /// </summary>
        public Intent SetType(string type) => this;

        public Intent PutExtra(string name, string value)
        {
            extras[name] = value;
            return this;
        }

        public string GetStringExtra(string name) => extras.TryGetValue(name, out var value) ? value : null;
    }
}

namespace Android.Content.PM
{
    public enum ScreenOrientation
    {
        Unspecified = -1,
        Locked = 14
    }
}

namespace Android.Util
{
    public static class Log
    {
        public static int Info(string tag, string message)
        {
            System.Diagnostics.Trace.WriteLine(tag + ": " + message);
            // Always 0 in this stub, where Android's Log.i returns the number of bytes written.
            return 0;
        }
    }

    public class Size : Java.Lang.Object
    {
        public Size(int width, int height)
        {
            Width = width;
            Height = height;
        }

        public int Width { get; }
        public int Height { get; }
    }

    public interface IAttributeSet
    {
    }
}

namespace Android.Text
{
    public interface ISpanned : Java.Lang.ICharSequence
    {
    }

    public interface IInputFilter
    {
        Java.Lang.ICharSequence FilterFormatted(Java.Lang.ICharSequence source, int start, int end, ISpanned dest, int dstart, int dend);
    }

    /// <summary>The text already in a field, handed to the input filters as their dest.</summary>
    internal class SpannedString : Java.Lang.String, ISpanned
    {
        public SpannedString(string text) : base(text)
        {
        }
    }

    [System.Flags]
    public enum InputTypes
    {
        ClassText = 1,
        ClassNumber = 2
    }
}

namespace Android
{
    public static class Resource
    {
        public static class Layout
        {
            public const int SimpleSpinnerItem = 17367048;
            public const int SimpleSpinnerDropDownItem = 17367049;
        }
    }
}
