// Stands in for the Android SDK's (Mono.Android) Android.Media part: EXIF orientation (through
// SkiaSharp), a video's duration from its MP4 header, video thumbnails (blank placeholders) and the
// gallery's media scanner.
using System;
using System.Buffers.Binary;
using System.IO;
using System.Text;
using Android.Content;
using Android.Graphics;
using Android.Provider;
using SkiaSharp;
using Stubs;

namespace Android.Media
{
    public class ExifInterface : Java.Lang.Object
    {
        public const string TagOrientation = "Orientation";
        readonly SKEncodedOrigin origin;

        public ExifInterface(string filename)
        {
            if (!File.Exists(filename))
                throw new FileNotFoundException(filename);
            using (var codec = SKCodec.Create(filename))
                origin = codec?.EncodedOrigin ?? SKEncodedOrigin.Default;
        }

        /// <summary>SkiaSharp's origins carry the EXIF orientation numbers.</summary>
        public int GetAttributeInt(string tag, int defaultValue) => tag == TagOrientation ? (int)origin : defaultValue;
    }

    public enum Orientation
    {
        Normal = 1,
        Rotate180 = 3,
        Rotate90 = 6,
        Rotate270 = 8
    }

    public class MediaMetadataRetriever : Java.Lang.Object
    {
        byte[] data;

        public void SetDataSource(string path)
        {
            data = File.ReadAllBytes(path);
        }

        public void Release() => data = null;

        /// <summary>The duration in ms, from the movie header (moov/mvhd); null when the file has none.</summary>
        public string ExtractMetadata(MetadataKey keyCode)
        {
            if (keyCode != MetadataKey.Duration)
                return null;
            var moov = FindBox(0, data.Length, "moov", out var moovEnd);
            var mvhd = moov < 0 ? -1 : FindBox(moov, moovEnd, "mvhd", out _);
            if (mvhd < 0)
                return null;
            var span = data.AsSpan(mvhd);
            var longFields = span[0] == 1;
            long timescale = BinaryPrimitives.ReadUInt32BigEndian(span.Slice(longFields ? 20 : 12));
            var duration = longFields ? (long)BinaryPrimitives.ReadUInt64BigEndian(span.Slice(24)) : BinaryPrimitives.ReadUInt32BigEndian(span.Slice(16));
            return (duration * 1000 / timescale).ToString();
        }

        /// <summary>Where the body of the first box of that type in [start, end) begins, or -1.</summary>
        int FindBox(int start, int end, string type, out int boxEnd)
        {
            for (var pos = start; pos + 8 <= end;)
            {
                long size = BinaryPrimitives.ReadUInt32BigEndian(data.AsSpan(pos));
                var header = 8;
                if (size == 1)
                {
                    size = (long)BinaryPrimitives.ReadUInt64BigEndian(data.AsSpan(pos + 8));
                    header = 16;
                }
                else if (size == 0)
                    size = end - pos;
                if (size < header || pos + size > end)
                    break;
                if (Encoding.ASCII.GetString(data, pos + 4, 4) == type)
                {
                    boxEnd = (int)(pos + size);
                    return pos + header;
                }
                pos += (int)size;
            }
            boxEnd = -1;
            return -1;
        }
    }

    public enum MetadataKey
    {
        Duration = 9
    }

    public static class ThumbnailUtils
    {
        /// <summary>A blank frame for a video that can be read; null, as on a phone, for one that cannot.</summary>
        public static Bitmap CreateVideoThumbnail(string filePath, ThumbnailKind kind)
        {
            if (!File.Exists(filePath))
                return null;
            var video = new MediaMetadataRetriever();
            video.SetDataSource(filePath);
            return video.ExtractMetadata(MetadataKey.Duration) != null ? Bitmap.Blank(96, 96, SKColors.Gray) : null;
        }
    }

    public class MediaScannerConnection : Java.Lang.Object
    {
        public interface IOnScanCompletedListener
        {
            void OnScanCompleted(string path, Android.Net.Uri uri);
        }

        /// <summary>Each file joins the device's gallery.</summary>
        public static void ScanFile(Context context, string[] paths, string[] mimeTypes, IOnScanCompletedListener callback)
        {
            foreach (var path in paths)
            {
                DeviceLog.Print("[gallery] " + path);
                callback?.OnScanCompleted(path, Android.Net.Uri.FromFile(new Java.IO.File(path)));
            }
        }
    }
}
