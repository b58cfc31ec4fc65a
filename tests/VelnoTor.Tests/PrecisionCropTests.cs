/*
 * Opens the precision crop activity from a device that already shows the 400x300 test image, then
 * checks the crop screen end to end. The zoom preview fits the image into its frame. Margin seek
 * bars and text boxes mirror each other and are clamped to the image size. The preview darkens
 * everything outside the kept rectangle. Crop returns to MainActivity and stores the cut region in
 * both workspaces. Further tests cover the limits of pinch zoom, how far panning can go, and
 * refusal of a crop with zero width or height.
 */
using Android.StandIn;
using Android.Views;
using CustomControls.AldevanActivity;
using CustomControls.AldevanFragments;
using ImageCrop;
using SkiaSharp;
using Xunit;

namespace VelnoTor.Tests
{
    public class PrecisionCropTests
    {
        /// <summary>
        /// Each test starts from this helper, which asserts that the precision activity really
        /// opened before it returns the device.
        /// </summary>
        static Device OpenPrecisionCrop()
        {
            var device = Phone.Start();
            device.Tap("ImageCrop_CropPrecision_IB");
            Assert.IsType<AldevanImageCropPrecisionActivity>(device.Foreground);
            return device;
        }

        /// <summary>
        /// Looks up the fragment by resource id inside the current foreground activity, which gives
        /// the test access to PreviewCropBitmap.
        /// </summary>
        static AldevanImageCropPrecisionFragment Fragment(Device device) =>
            (AldevanImageCropPrecisionFragment)device.Foreground.FragmentManager.FindFragmentById(Resource.Id.NICPA_Crop_NICPF);

        [Fact]
        public void Margins_PreviewAndCrop()
        {
            var device = OpenPrecisionCrop();
            View frame = device.Find("NICPF_ZoomIV_FL");
            // The image is fitted by the smaller of the two scale ratios. For example, an 800x450
            // frame gives min(2, 1.5) = 1.5, so the image view is 600x450 after truncation to int.
            float fit = System.Math.Min(frame.Width / 400f, frame.Height / 300f);
            Assert.Equal(((int)(fit * 400), (int)(fit * 300)), (device.Find("NIZF_Image_IV").Width, device.Find("NIZF_Image_IV").Height));
            // Each seek bar shows value/max: the left bar is scaled to the width of 400 and the
            // bottom bar to the height of 300.
            Assert.Equal("0/400", Phone.Shown(device, "NICPF_Left_SB"));
            Assert.Equal("0/300", Phone.Shown(device, "NICPF_Bottom_SB"));

            // Moving the seek bar writes its value into the matching text box.
            device.Seek("NICPF_Left_SB", 50);
            Assert.Equal("50", Phone.Text(device, "NICPF_Left_ET"));
            device.Type("NICPF_Top_ET", "40");
            device.Type("NICPF_Right_ET", "100");
            device.Type("NICPF_Bottom_ET", "60");
            // Typing an empty string leaves the top margin at 40, so the margins end as left 50,
            // top 40, right 100, bottom 60.
            device.Type("NICPF_Top_ET", "");
            device.Tap("NICPF_Update_B");
            // The width is 400 - 50 - 100 = 250 and the height is 300 - 40 - 60 = 200.
            Assert.Equal("250px x 200px", Phone.Text(device, "NICPF_Status_TV"));
            using (SKBitmap preview = Phone.Pixels(Fragment(device).PreviewCropBitmap))
            {
                // Point (200,150) lies inside the kept rectangle (x from 50 to 300, y from 40 to
                // 240), so it must match the original pixel.
                Assert.Equal(Phone.Original(200, 150), preview.GetPixel(200, 150));
                // Each point lies outside exactly one edge: left of x 50, above y 40, right of x
                // 300, below y 240. Each must be darker in at least one channel.
                foreach (var (x, y) in new[] { (20, 150), (200, 20), (350, 150), (200, 280) })
                {
                    var before = Phone.Original(x, y);
                    var after = preview.GetPixel(x, y);
                    Assert.True(after.Red < before.Red || after.Green < before.Green || after.Blue < before.Blue, x + ", " + y + " is not darkened");
                }
            }

            device.Tap("NICPF_Crop_B");
            Assert.IsType<MainActivity>(device.Foreground);
            Assert.Equal("250x200", Phone.Shown(device, "ImageCrop_Display_IV"));
            // The fragment's own output file and MainActivity's last image must both hold the
            // 250x200 region that starts at (50,40).
            Phone.AssertRegion(SKBitmap.Decode(Phone.Workspace(device, "NICPA_WKSP", "precision_cropped.png")), 50, 40, 250, 200);
            Phone.AssertRegion(SKBitmap.Decode(Phone.Workspace(device, "ImageCrop_WKSP", "ImageCropLastImage.png")), 50, 40, 250, 200);
        }

        [Fact]
        public void Preview_ZoomsAndPansWithinTheImage()
        {
            var device = OpenPrecisionCrop();
            View image = device.Find("NIZF_Image_IV");
            View scroll = device.Find("NIZF_Horizontal_SV");
            int fitted = image.Width;

            device.Pinch("NIZF_Container_RL", 2);
            // A pinch of 2 doubles the width, allowing 2 px for rounding. The height should then
            // be about 0.75 times the doubled width, which is 1.5 times the fitted width, so the
            // asserted range is 1.5x to 2x.
            Assert.InRange(image.Width, 2 * fitted - 2, 2 * fitted + 2);
            Assert.InRange(image.Height, (int)(1.5 * fitted), 2 * fitted);
            int before = scroll.ScrollX;
            // Dragging 100 px to the left scrolls the view 100 px to the right.
            device.Drag("NIZF_Container_RL", -100, 0);
            Assert.Equal(before + 100, scroll.ScrollX);
            // An oversized drag is clamped to the rightmost scroll position, image.Width -
            // scroll.Width.
            device.Drag("NIZF_Container_RL", -5000, 0);
            Assert.Equal(image.Width - scroll.Width, scroll.ScrollX);

            // Extreme pinches stop at widths of 4000 and 40 px, ten times and one tenth of the 400
            // px source.
            device.Pinch("NIZF_Container_RL", 100);
            Assert.Equal(4000, image.Width);
            device.Pinch("NIZF_Container_RL", 0.0001f);
            Assert.Equal(40, image.Width);
        }

        [Fact]
        public void TypedMargins_AreClamped_AndAnEmptyCropIsRefused()
        {
            var device = OpenPrecisionCrop();
            device.Type("NICPF_Top_ET", "40");
            // 999 is clamped to the image width of 400.
            device.Type("NICPF_Left_ET", "999");
            // Text that is not a number sets the top margin to 0. The following empty entry for
            // left keeps the value 400.
            device.Type("NICPF_Top_ET", "x");
            device.Type("NICPF_Left_ET", "");
            Assert.Equal("400", Phone.Text(device, "NICPF_Left_ET"));
            Assert.Equal("0", Phone.Text(device, "NICPF_Top_ET"));

            // A left margin of 400 with a right margin of 0 leaves a width of 0, so Crop shows a
            // toast and the activity stays open.
            device.Tap("NICPF_Crop_B");
            Assert.Equal("The width and height of the cropped section must be valid", device.Toasts[^1]);
            Assert.IsType<AldevanImageCropPrecisionActivity>(device.Foreground);

            // A relaunched activity that is zoomed in must produce exactly one more toast on Crop,
            // two in all.
            device.Launch(typeof(AldevanImageCropPrecisionActivity));
            device.Pinch("NIZF_Container_RL", 2);
            device.Tap("NICPF_Crop_B");
            Assert.Equal(2, device.Toasts.Count);
        }
    }
}
