// Stand-in for Android.Graphics (no Android runtime can be had here): real pixels, held and drawn by SkiaSharp.
using System;
using System.IO;
using SkiaSharp;

namespace Android.Graphics
{
    public class Bitmap : Java.Lang.Object
    {
        SKBitmap pixels;

        internal Bitmap(SKBitmap pixels)
        {
            this.pixels = pixels;
            Width = pixels.Width;
            Height = pixels.Height;
        }

        public enum Config
        {
            Argb8888
        }

        public enum CompressFormat
        {
            Png = SKEncodedImageFormat.Png,
            Jpeg = SKEncodedImageFormat.Jpeg
        }

        public int Width { get; }
        public int Height { get; }
        public bool IsRecycled => pixels == null;

        /// <summary>The pixels; a recycled bitmap can't be used, as on Android.</summary>
        internal SKBitmap Pixels => pixels ?? throw new InvalidOperationException("Can't use a recycled bitmap");

        public void Recycle()
        {
            pixels?.Dispose();
            pixels = null;
        }

        /// <summary>
        /// Always Argb8888, whatever the bitmap was made from; Android reports the bitmap's own
        /// config.
        /// </summary>
        public Config GetConfig() => Config.Argb8888;

        /// <summary>
        /// The config and isMutable arguments are ignored, and every copy is a new writable
        /// Rgba8888 bitmap; Android converts to the config asked for and returns an immutable copy
        /// when isMutable is false.
        /// </summary>
        public Bitmap Copy(Config config, bool isMutable) => new Bitmap(Pixels.Copy(SKColorType.Rgba8888));

        public bool Compress(CompressFormat format, int quality, Stream stream) => Pixels.Encode(stream, (SKEncodedImageFormat)format, quality);

        public static Bitmap CreateBitmap(Bitmap source, int x, int y, int width, int height)
        {
            if (width <= 0 || height <= 0 || x < 0 || y < 0 || x + width > source.Width || y + height > source.Height)
            {
                throw new ArgumentException("The region (" + x + ", " + y + ") " + width + " x " + height + " is empty or leaves the " + source.Width + " x " + source.Height + " bitmap");
            }
            var region = new SKBitmap();
            source.Pixels.ExtractSubset(region, SKRectI.Create(x, y, width, height));
            return new Bitmap(region.Copy());
        }
    }

    public static class BitmapFactory
    {
        public static Bitmap DecodeFile(string path)
        {
            var pixels = File.Exists(path) ? SKBitmap.Decode(path) : null;
            return pixels == null ? null : new Bitmap(pixels.Copy(SKColorType.Rgba8888));
        }
    }

    public struct Color
    {
        internal uint Argb;

        public static Color White => new Color { Argb = 0xFFFFFFFF };
        public static Color Red => new Color { Argb = 0xFFFF0000 };
        public static Color Black => new Color { Argb = 0xFF000000 };
        public static Color Transparent => new Color { Argb = 0 };
        public static Color Orange => new Color { Argb = 0xFFFFA500 };

        public override string ToString() => "#" + Argb.ToString("X8");
    }

    public class Xfermode : Java.Lang.Object
    {
    }

    public class Paint : Java.Lang.Object
    {
        internal readonly SKPaint Sk = new SKPaint();

        public enum Style
        {
            Fill = SKPaintStyle.Fill,
            Stroke = SKPaintStyle.Stroke
        }

        public enum Join
        {
            Round = SKStrokeJoin.Round
        }

        public enum Cap
        {
            Round = SKStrokeCap.Round
        }

        public bool AntiAlias
        {
            set => Sk.IsAntialias = value;
        }

        public bool Dither
        {
            set => Sk.IsDither = value;
        }

        public Color Color
        {
            set => Sk.Color = new SKColor(value.Argb);
        }

        public int Alpha
        {
            set => Sk.Color = Sk.Color.WithAlpha((byte)value);
        }

        public Join StrokeJoin
        {
            set => Sk.StrokeJoin = (SKStrokeJoin)value;
        }

        public Cap StrokeCap
        {
            set => Sk.StrokeCap = (SKStrokeCap)value;
        }

        public void SetStyle(Style style)
        {
            Sk.Style = (SKPaintStyle)style;
        }

        /// <summary>Null (the only mode asked for) is plain source-over drawing.</summary>
        public Xfermode SetXfermode(Xfermode mode)
        {
            Sk.BlendMode = SKBlendMode.SrcOver;
            return mode;
        }
    }

    public class Canvas : Java.Lang.Object
    {
        readonly SKCanvas canvas;

        public Canvas(Bitmap bitmap)
        {
            canvas = new SKCanvas(bitmap.Pixels);
        }

        public int Save() => canvas.Save();

        public void Restore()
        {
            canvas.Restore();
        }

        public void DrawRect(Rect rect, Paint paint)
        {
            canvas.DrawRect(new SKRect(rect.Left, rect.Top, rect.Right, rect.Bottom), paint.Sk);
            canvas.Flush();
        }
    }

    public class Rect : Java.Lang.Object
    {
        public Rect(int left, int top, int right, int bottom)
        {
            Left = left;
            Top = top;
            Right = right;
            Bottom = bottom;
        }

        public int Left { get; }
        public int Top { get; }
        public int Right { get; }
        public int Bottom { get; }

        public int Width() => Right - Left;
        public int Height() => Bottom - Top;
    }

    public class PointF : Java.Lang.Object
    {
        public PointF()
        {
        }

        public PointF(float x, float y)
        {
            X = x;
            Y = y;
        }

        public float X { get; }
        public float Y { get; }
    }
}
