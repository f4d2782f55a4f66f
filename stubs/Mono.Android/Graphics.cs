// Stand-in for Android.Graphics' Bitmap, BitmapFactory and Matrix, doing the real work through SkiaSharp.
using System.IO;
using SkiaSharp;

namespace Android.Graphics
{
    public enum Format
    {
        Rgba8888 = 1,
    }

    public class Bitmap : Java.Lang.Object
    {
        internal readonly SKBitmap Skia;

        internal Bitmap(SKBitmap skia) { Skia = skia; }

        public int Width => Skia.Width;
        public int Height => Skia.Height;

        public static Bitmap CreateBitmap(Bitmap source, int x, int y, int width, int height)
            => CreateBitmap(source, x, y, width, height, null, false);

        /// <summary>The given part of source, transformed by m when there is one.</summary>
        public static Bitmap CreateBitmap(Bitmap source, int x, int y, int width, int height, Matrix m, bool filter)
        {
            if (x < 0 || y < 0 || width <= 0 || height <= 0 || x + width > source.Width || y + height > source.Height)
                throw new Java.Lang.IllegalArgumentException(string.Format("{0},{1} {2}x{3} is outside the {4}x{5} bitmap", x, y, width, height, source.Width, source.Height));
            // Always a new bitmap, even for the whole source with no matrix, where Android may
            // hand back source itself.
            var part = new SKBitmap();
            source.Skia.ExtractSubset(part, SKRectI.Create(x, y, width, height));
            var matrix = m?.Skia ?? SKMatrix.Identity;
            var bounds = matrix.MapRect(SKRect.Create(width, height));
            var result = new SKBitmap((int)System.Math.Round(bounds.Width), (int)System.Math.Round(bounds.Height));
            using (var canvas = new SKCanvas(result))
            using (var paint = new SKPaint { IsAntialias = filter })
            {
                canvas.Translate(-bounds.Left, -bounds.Top);
                canvas.Concat(in matrix);
                canvas.DrawBitmap(part, 0, 0, paint);
            }
            return new Bitmap(result);
        }

        /// <summary>Frees the pixels at once; the bitmap can't be used after.</summary>
        public void Recycle() => Skia.Dispose();

        /// <summary>
        /// Quality goes to SkiaSharp unchecked, unlike Android, which throws outside 0 to 100; and
        /// the answer is always true, where Android gives false for a failed compress.
        /// </summary>
        public bool Compress(CompressFormat format, int quality, Stream stream)
        {
            using (var data = Skia.Encode(format.Skia, quality))
                data.SaveTo(stream);
            return true;
        }

        public sealed class CompressFormat
        {
            public static readonly CompressFormat Jpeg = new CompressFormat(SKEncodedImageFormat.Jpeg);

            internal readonly SKEncodedImageFormat Skia;

            CompressFormat(SKEncodedImageFormat skia) { Skia = skia; }
        }
    }

    public static class BitmapFactory
    {
        public static Bitmap DecodeByteArray(byte[] data, int offset, int length)
        {
            var skia = SKBitmap.Decode(new System.ReadOnlySpan<byte>(data, offset, length));
            return skia == null ? null : new Bitmap(skia);
        }
    }

    public class Matrix : Java.Lang.Object
    {
        internal SKMatrix Skia = SKMatrix.Identity;

        public bool PostRotate(float degrees)
        {
            Skia = Skia.PostConcat(SKMatrix.CreateRotationDegrees(degrees));
            return true;
        }
    }
}
