/*
 * Checks that AldevanBitmap.SaveBitmapToFile chooses the encoding from the file's extension. The
 * test image is drawn into a fresh temp folder, saved as out.png, out.jpg and OUT.PNG, and each
 * file is read back, which also shows that the case of the extension does not matter. A .txt name
 * is refused, and the file that already had that name keeps its text.
 */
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

            // Only the PNG goes through AssertRegion; the JPEG, whose encoding loses detail, is
            // checked just for its size and its format.
            Phone.AssertRegion(Phone.Pixels(BitmapFactory.DecodeFile(png.AbsolutePath)), 0, 0, Phone.ImageWidth, Phone.ImageHeight);
            Bitmap jpeg = BitmapFactory.DecodeFile(jpg.AbsolutePath);
            Assert.Equal((Phone.ImageWidth, Phone.ImageHeight), (jpeg.Width, jpeg.Height));
            Assert.Equal(SKEncodedImageFormat.Jpeg, SKCodec.Create(jpg.AbsolutePath).EncodedFormat);

            var upper = new Java.IO.File(Path.Combine(folder, "OUT.PNG"));
            Assert.True(AldevanBitmap.SaveBitmapToFile(upper, bitmap));
            // The ?. means a file SKCodec cannot open fails the assert with a null instead of
            // throwing here.
            Assert.Equal(SKEncodedImageFormat.Png, SKCodec.Create(upper.AbsolutePath)?.EncodedFormat);
            string text = Path.Combine(folder, "out.txt");
            File.WriteAllText(text, "kept");
            Assert.False(AldevanBitmap.SaveBitmapToFile(new Java.IO.File(text), bitmap));
            Assert.Equal("kept", File.ReadAllText(text));
        }
    }
}
