using System.IO;
using Android.Graphics;
using CustomControls.AldevanLib;
using SkiaSharp;
using Xunit;

namespace VelnoTor.Tests
{
    public class BitmapTests
    {
        [Fact]
        public void SaveBitmapToFile_WritesPngAndJpegByExtension()
        {
            string folder = Directory.CreateTempSubdirectory("velnotor").FullName;
            Bitmap bitmap = BitmapFactory.DecodeFile(Phone.DrawImage(folder));

            var png = new Java.IO.File(Path.Combine(folder, "out.png"));
            var jpg = new Java.IO.File(Path.Combine(folder, "out.jpg"));
            Assert.True(AldevanBitmap.SaveBitmapToFile(png, bitmap));
            Assert.True(AldevanBitmap.SaveBitmapToFile(jpg, bitmap));

            // PNG is lossless, so it is checked pixel by pixel; JPEG is lossy, so only its size
            // and format are checked.
            Phone.AssertRegion(Phone.Pixels(BitmapFactory.DecodeFile(png.AbsolutePath)), 0, 0, Phone.ImageWidth, Phone.ImageHeight);
            Bitmap jpeg = BitmapFactory.DecodeFile(jpg.AbsolutePath);
            Assert.Equal((Phone.ImageWidth, Phone.ImageHeight), (jpeg.Width, jpeg.Height));
            // The format comes from the file's own header, which proves the ".jpg" extension
            // picked JPEG encoding.
            Assert.Equal(SKEncodedImageFormat.Jpeg, SKCodec.Create(jpg.AbsolutePath).EncodedFormat);
        }
    }
}
