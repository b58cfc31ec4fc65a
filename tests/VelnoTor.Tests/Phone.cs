using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Android.Graphics;
using Android.StandIn;
using SkiaSharp;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace VelnoTor.Tests
{
    /// <summary>The app on a stand-in device of its own, and the test image it opens.</summary>
    static class Phone
    {
        public const int ImageWidth = 400;
        public const int ImageHeight = 300;

        /// <summary>A device on a new folder with the app launched; with open, the test image is picked.</summary>
        public static Device Start(bool open = true)
        {
            var folder = Directory.CreateTempSubdirectory("velnotor").FullName;
            var device = new Device(folder);
            device.LaunchMain(typeof(ImageCrop.MainActivity).Assembly);
            if (open)
            {
                device.Tap("ImageCrop_OpenImage_IB");
                device.Pick(DrawImage(folder));
            }
            return device;
        }

        /// <summary>A 400 x 300 PNG whose pixels tell their place.</summary>
        public static string DrawImage(string folder)
        {
            using var image = new SKBitmap(ImageWidth, ImageHeight);
            for (int x = 0; x < ImageWidth; x++)
            {
                for (int y = 0; y < ImageHeight; y++)
                {
                    image.SetPixel(x, y, Original(x, y));
                }
            }
            string path = Path.Combine(folder, "picture.png");
            using (var file = File.Create(path))
            {
                image.Encode(file, SKEncodedImageFormat.Png, 100);
            }
            return path;
        }

        public static SKColor Original(int x, int y) => new SKColor((byte)x, (byte)y, (byte)(x * 7 + y * 3 + x / 256 * 50));

        /// <summary>Asserts that the image is the original's region from (left, top), of its size.</summary>
        public static void AssertRegion(SKBitmap image, int left, int top, int width, int height)
        {
            Assert.Equal((width, height), (image.Width, image.Height));
            for (int x = 0; x < width; x++)
            {
                for (int y = 0; y < height; y++)
                {
                    Assert.Equal(Original(left + x, top + y), image.GetPixel(x, y));
                }
            }
        }

        public static SKBitmap Pixels(Bitmap bitmap)
        {
            var png = new MemoryStream();
            bitmap.Compress(Bitmap.CompressFormat.Png, 100, png);
            return SKBitmap.Decode(png.ToArray());
        }

        public static string Workspace(Device device, string folder, string file) => Path.Combine(device.Folder, "data", "VelnoTor", "cache", folder, file);

        /// <summary>The bitmap size that the screen shows on a view, as "WxH", or "" for none.</summary>
        public static string Shown(Device device, string id) => Regex.Match(device.Screen(), "^" + id + " \\w+ ?(\\S*)", RegexOptions.Multiline).Groups[1].Value.Trim();

        public static string Text(Device device, string name) => ((Android.Widget.TextView)device.Find(name)).Text;

        /// <summary>Runs the input with every task the app starts run where it is started, so each load ends before its
        /// await, as when a decode beats the first layout.</summary>
        public static void Inline(System.Action input) =>
            Task.Factory.StartNew(input, CancellationToken.None, TaskCreationOptions.None, new InlineScheduler()).Wait();

        class InlineScheduler : TaskScheduler
        {
            protected override void QueueTask(Task task) => TryExecuteTask(task);

            protected override bool TryExecuteTaskInline(Task task, bool taskWasPreviouslyQueued) => TryExecuteTask(task);

            protected override IEnumerable<Task> GetScheduledTasks() => Enumerable.Empty<Task>();
        }
    }
}
