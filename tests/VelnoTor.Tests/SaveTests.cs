/*
 * Checks saving the shown image. The save button opens a "Select File Name" dialog with a .png
 * type spinner, and Done writes a PNG into the "Image Crop" folder under sdcard inside the device
 * folder, then toasts the full path. An existing target leads to a Yes/No prompt: No keeps the
 * file, and Yes overwrites it or reports a failure. An empty name, Cancel, or having no image
 * saves nothing.
 */
using System.IO;
using System.Linq;
using Android.StandIn;
using SkiaSharp;
using Xunit;

namespace VelnoTor.Tests
{
    public class SaveTests
    {
        /// <summary>
        /// Returns the text that the name field holds after typing, because the field may filter
        /// input. For example, "my_crop1" becomes "mycrop1".
        /// </summary>
        static string SaveAs(Device device, string name)
        {
            device.Tap("ImageCrop_SaveImage_IB");
            Assert.Contains("dialog \"Select File Name\"", device.Screen());
            Assert.Contains("Spinner \".png\"", device.Screen());
            device.Type("Enter text here!", name);
            string typed = Phone.Text(device, "Enter text here!");
            device.Tap("Done");
            return typed;
        }

        [Fact]
        public void Save_WritesThePngUnderTheTypedName()
        {
            var device = Phone.Start();
            Assert.Equal("mycrop1", SaveAs(device, "my_crop1"));

            string file = Path.Combine(device.Folder, "sdcard", "Image Crop", "mycrop1.png");
            Phone.AssertRegion(SKBitmap.Decode(file), 0, 0, 400, 300);
            Assert.Equal("File saved: " + file, device.Toasts.Single());
            Assert.Null(device.Dialog);
        }

        [Fact]
        public void SavingOverAFile_AsksFirst()
        {
            var device = Phone.Start();
            SaveAs(device, "mycrop1");
            string file = Path.Combine(device.Folder, "sdcard", "Image Crop", "mycrop1.png");
            // Replacing the PNG with text lets the later No branch prove that the file was left
            // untouched.
            File.WriteAllText(file, "kept");

            SaveAs(device, "mycrop1");
            Assert.Contains("dialog \"Folder Already Exists!\"", device.Screen());
            // No writes nothing and adds no toast, so the single toast is still the one from the
            // first save.
            device.Tap("No");
            Assert.Equal("kept", File.ReadAllText(file));
            Assert.Single(device.Toasts);

            SaveAs(device, "mycrop1");
            device.Tap("Yes");
            Phone.AssertRegion(SKBitmap.Decode(file), 0, 0, 400, 300);
            Assert.Equal(2, device.Toasts.Count);

            // A non-empty directory named mycrop2.png makes the target exist but unwritable. Yes
            // then ends in the failure toast.
            Directory.CreateDirectory(Path.Combine(device.Folder, "sdcard", "Image Crop", "mycrop2.png", "photos"));
            SaveAs(device, "mycrop2");
            device.Tap("Yes");
            Assert.Equal("Could not save file!", device.Toasts.Last());
        }

        [Fact]
        public void NoNameCancelOrNoImage_SaveNothing()
        {
            var device = Phone.Start(open: false);
            device.Tap("ImageCrop_SaveImage_IB");
            Assert.Equal("You must select an image first!", device.Toasts.Single());

            device.Tap("ImageCrop_OpenImage_IB");
            device.Pick(Phone.DrawImage(device.Folder));
            // Done with an empty name and a Cancel after typing both leave the folder empty and
            // add no toast. Only the earlier "select an image" toast remains.
            SaveAs(device, "");
            device.Tap("ImageCrop_SaveImage_IB");
            device.Type("Enter text here!", "cancelled");
            device.Tap("Cancel");
            Assert.Empty(Directory.GetFiles(Path.Combine(device.Folder, "sdcard", "Image Crop")));
            Assert.Single(device.Toasts);
        }
    }
}
