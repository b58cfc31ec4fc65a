/*
 * Runs the free-crop screen from end to end. A tap on the main screen opens
 * AldevanImageCropActivity on a 400x300 image, edge handles are dragged, and the status text is
 * read back as left, top, right and bottom. A valid crop returns to MainActivity with the cropped
 * size shown and saved; crossed handles turn the status red, and cropping then gives an error
 * toast instead.
 */
using System.Linq;
using System.Text.RegularExpressions;
using Android.Graphics;
using Android.Widget;
using CustomControls.AldevanActivity;
using ImageCrop;
using SkiaSharp;
using Xunit;

namespace VelnoTor.Tests
{
    public class FreeCropTests
    {
        /// <summary>
        /// Takes every run of digits in the status text, in order.
        /// </summary>
        static int[] Status(Android.StandIn.Device device) =>
            Regex.Matches(Phone.Text(device, "NICF_Status_TV"), "\\d+").Select(m => int.Parse(m.Value)).ToArray();

        [Fact]
        public void DraggedHandles_CropIsShownOnTheMainScreen()
        {
            var device = Phone.Start();
            device.Tap("ImageCrop_CropSimple_IB");
            Assert.IsType<AldevanImageCropActivity>(device.Foreground);
            Assert.Equal("400x300", Phone.Shown(device, "NICF_Diaplay_IV"));

            device.Drag("NICF_TopDrag_V", 0, 100);
            device.Drag("NICF_LeftDrag_V", 100, 0);
            device.Drag("NICF_RightDrag_V", -50, 0);
            int[] s = Status(device);
            int l = s[0], t = s[1], r = s[2], b = s[3];
            // Bottom was never dragged, so it stays at 300, while left and top moved inward and
            // right moved in from 400.
            Assert.True(l > 0 && t > 0 && r < 400 && b == 300, Phone.Text(device, "NICF_Status_TV"));
            Assert.Equal(Color.White, ((TextView)device.Find("NICF_Status_TV")).CurrentTextColor);

            device.Tap("NICF_Crop_IV");
            Assert.IsType<MainActivity>(device.Foreground);
            Assert.Equal((r - l) + "x" + (b - t), Phone.Shown(device, "ImageCrop_Display_IV"));
            Phone.AssertRegion(SKBitmap.Decode(Phone.Workspace(device, "ImageCrop_WKSP", "ImageCropLastImage.png")), l, t, r - l, b - t);
        }

        [Fact]
        public void Handles_StopAtTheImageEdge_CrossedOnesCanNotCrop()
        {
            var device = Phone.Start();
            Phone.Inline(() => device.Tap("ImageCrop_CropSimple_IB"));
            device.Drag("NICF_TopDrag_V", 0, -300);
            device.Drag("NICF_BottomDrag_V", 0, 300);
            device.Drag("NICF_LeftDrag_V", -300, 0);
            device.Drag("NICF_RightDrag_V", 300, 0);
            Assert.Equal(new[] { 0, 0, 400, 300 }, Status(device));

            // Top goes below the bottom edge and bottom above the top edge, so the edges cross and
            // no crop size is valid.
            device.Drag("NICF_TopDrag_V", 0, 600);
            device.Drag("NICF_BottomDrag_V", 0, -600);
            Assert.Equal(Color.Red, ((TextView)device.Find("NICF_Status_TV")).CurrentTextColor);
            device.Tap("NICF_Crop_IV");
            Assert.Equal("The width and height of the cropped section must be valid", device.Toasts.Last());
            Assert.IsType<AldevanImageCropActivity>(device.Foreground);

            device.Back();
            Assert.IsType<MainActivity>(device.Foreground);
            Assert.Equal("400x300", Phone.Shown(device, "ImageCrop_Display_IV"));

            // Opened directly, a crop with only the top moved gives the same error toast, so that
            // toast now appears twice.
            device.Launch(typeof(AldevanImageCropActivity));
            device.Drag("NICF_TopDrag_V", 0, 100);
            device.Tap("NICF_Crop_IV");
            Assert.Equal(2, device.Toasts.Count(t => t == "The width and height of the cropped section must be valid"));
        }
    }
}
