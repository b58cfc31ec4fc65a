/*
 * Drives the main image-crop screen on a simulated device to check how a picked image is loaded. A
 * cancelled pick leaves the display empty. A good pick shows the 400x300 image, copies it into the
 * workspace as both the original and the last image, and enables cropping. A non-image pick keeps
 * whatever was shown before. A new Device started on the same folder shows the image again, so the
 * stored last image is what carries over to the next start.
 */
using System.IO;
using Android.Content.PM;
using Android.StandIn;
using Android.Views;
using ImageCrop;
using SkiaSharp;
using Xunit;

namespace VelnoTor.Tests
{
    public class OpenImageTests
    {
        [Fact]
        public void PickedImage_IsShownAndFoundAgainOnTheNextStart()
        {
            var device = Phone.Start(open: false);
            device.Tap("ImageCrop_OpenImage_IB");
            // Backing out of the picker counts as a cancelled pick, and the display must then read
            // as empty.
            device.Back();
            Assert.Equal("", Phone.Shown(device, "ImageCrop_Display_IV"));

            device.Tap("ImageCrop_OpenImage_IB");
            device.Pick(Phone.DrawImage(device.Folder));

            Assert.Equal("400x300", Phone.Shown(device, "ImageCrop_Display_IV"));
            // AssertRegion from offset 0,0 over 400x300 checks that both workspace copies hold the
            // whole source image.
            foreach (var file in new[] { "ImageCropOriginalImage.png", "ImageCropLastImage.png" })
            {
                Phone.AssertRegion(SKBitmap.Decode(Phone.Workspace(device, "ImageCrop_WKSP", file)), 0, 0, 400, 300);
            }
            Assert.True(device.Find("ImageCrop_CropSimple_IB").Enabled);
            // These asserts check that the progress bar is hidden and the orientation is
            // unspecified once loading has ended.
            Assert.Equal(ViewStates.Gone, device.Find("ImageCrop_Loading_PB").Visibility);
            Assert.Equal(ScreenOrientation.Unspecified, device.Foreground.RequestedOrientation);

            // Picking a text file must not replace the shown 400x300 image or disable cropping.
            string notes = Path.Combine(device.Folder, "notes.txt");
            File.WriteAllText(notes, "not an image");
            device.Tap("ImageCrop_OpenImage_IB");
            device.Pick(notes);
            Assert.Equal("400x300", Phone.Shown(device, "ImageCrop_Display_IV"));
            Assert.True(device.Find("ImageCrop_CropSimple_IB").Enabled);

            // Back closes MainActivity, so Foreground becomes null, and a new Device on the same
            // Folder relaunches the app from the saved workspace.
            device.Back();
            Assert.Null(device.Foreground);
            var next = new Device(device.Folder);
            next.LaunchMain(typeof(MainActivity).Assembly);
            Assert.Equal("400x300", Phone.Shown(next, "ImageCrop_Display_IV"));
        }

        [Fact]
        public void CropWithoutImage_OnlyToasts()
        {
            var device = Phone.Start(open: false);
            device.Tap("ImageCrop_CropSimple_IB");
            device.Tap("ImageCrop_CropPrecision_IB");

            // Each crop button adds one toast, and MainActivity stays in front.
            Assert.Equal(new[] { "First you must select an image!", "First you must select an image!" }, device.Toasts);
            Assert.IsType<MainActivity>(device.Foreground);
        }
    }
}
