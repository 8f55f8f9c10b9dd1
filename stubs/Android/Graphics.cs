// Stands in for the Android SDK's (Mono.Android) Android.Graphics part: Bitmap, BitmapFactory and
// Matrix, handing on to SkiaSharp.
using System;
using System.IO;
using SkiaSharp;

namespace Android.Graphics
{
    public class Bitmap : Java.Lang.Object
    {
        internal SKBitmap Skia;

        internal Bitmap(SKBitmap skia)
        {
            Skia = skia;
        }

        public int Width => Skia.Width;

        public int Height => Skia.Height;

        public enum CompressFormat
        {
            Jpeg,
            Png
        }

        public bool Compress(CompressFormat format, int quality, Stream stream)
        {
            using (var data = Skia.Encode(format == CompressFormat.Png ? SKEncodedImageFormat.Png : SKEncodedImageFormat.Jpeg, quality))
            {
                if (data == null)
                    return false;
                data.SaveTo(stream);
                return true;
            }
        }

        /// <summary>The source's (x, y, width, height) part drawn through the matrix, in a bitmap that just holds it.</summary>
        public static Bitmap CreateBitmap(Bitmap source, int x, int y, int width, int height, Matrix m, bool filter)
        {
            var matrix = m.Skia;
            var bounds = matrix.MapRect(SKRect.Create(width, height));
            var result = new SKBitmap((int)Math.Round(bounds.Width), (int)Math.Round(bounds.Height));
            using (var canvas = new SKCanvas(result))
            using (var paint = new SKPaint { FilterQuality = filter ? SKFilterQuality.Low : SKFilterQuality.None })
            {
                canvas.Translate(-bounds.Left, -bounds.Top);
                canvas.Concat(ref matrix);
                canvas.DrawBitmap(source.Skia, SKRect.Create(x, y, width, height), SKRect.Create(width, height), paint);
            }
            return new Bitmap(result);
        }

        internal static Bitmap Blank(int width, int height, SKColor color)
        {
            var blank = new SKBitmap(width, height);
            blank.Erase(color);
            return new Bitmap(blank);
        }

        public void Recycle() => Dispose();

        protected override void Dispose(bool disposing)
        {
            Skia?.Dispose();
            Skia = null;
        }
    }

    public class BitmapFactory : Java.Lang.Object
    {
        public class Options : Java.Lang.Object
        {
            public bool InJustDecodeBounds { get; set; }
            public int InSampleSize { get; set; }
            public int OutWidth { get; set; }
            public int OutHeight { get; set; }
        }

        /// <summary>
        /// Null when the file is missing or no image (OutWidth/OutHeight -1), and with InJustDecodeBounds
        /// (then OutWidth/OutHeight give the stored size). InSampleSize is rounded down to a power of 2.
        /// </summary>
        public static Bitmap DecodeFile(string pathName, Options opts)
        {
            using (var codec = SKCodec.Create(pathName))
            {
                if (codec == null || opts != null && opts.InJustDecodeBounds)
                {
                    if (opts != null)
                    {
                        opts.OutWidth = codec?.Info.Width ?? -1;
                        opts.OutHeight = codec?.Info.Height ?? -1;
                    }
                    return null;
                }
                var bitmap = SKBitmap.Decode(codec);
                // The requested size is rounded down to a power of 2: InSampleSize 6 gives 4, so a
                // 1000 x 600 image becomes 250 x 150.
                var sample = 1;
                while (sample * 2 <= (opts?.InSampleSize ?? 1))
                    sample *= 2;
                if (sample > 1)
                {
                    var full = bitmap;
                    // Android samples while it decodes; here the full image is decoded first and
                    // then scaled with filtering, so pixels can differ.
                    bitmap = full.Resize(new SKImageInfo(Math.Max(1, full.Width / sample), Math.Max(1, full.Height / sample)), SKFilterQuality.Low);
                    full.Dispose();
                }
                if (opts != null)
                {
                    opts.OutWidth = bitmap.Width;
                    opts.OutHeight = bitmap.Height;
                }
                return new Bitmap(bitmap);
            }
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
