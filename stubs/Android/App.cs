// Stands in for the Android SDK's (Mono.Android) Android.App part: the activity (permissions, the
// camera app it starts for a result, its views), the application context, [Activity] and Result.
using System;
using System.Buffers.Binary;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Provider;
using Android.Views;
using SkiaSharp;
using Stubs;

namespace Android.App
{
    public enum Result
    {
        Canceled = 0,
        Ok = -1
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public string Icon { get; set; }
        public string Theme { get; set; }
        public bool MainLauncher { get; set; }
        public ConfigChanges ConfigurationChanges { get; set; }
    }

    public class Application
    {
        /// <summary>The application's context, which is not an activity.</summary>
        public static Context Context { get; } = new Context();
    }

    public class Activity : Context
    {
        // Grants last as long as the process, as on a phone.
        static readonly HashSet<string> granted = new HashSet<string>();
        readonly Dictionary<int, View> views = new Dictionary<int, View>();

        public Context BaseContext => this;

        protected virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        protected virtual void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
        }

        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults)
        {
        }

        public Permission CheckSelfPermission(string permission)
        {
            lock (granted)
                return granted.Contains(permission) ? Permission.Granted : Permission.Denied;
        }

        /// <summary>The user answers the permission dialog with Allow; the result comes back later.</summary>
        public void RequestPermissions(string[] permissions, int requestCode)
        {
            UiThread.Post(() =>
            {
                lock (granted)
                    granted.UnionWith(permissions);
                DeviceLog.Print("[permission] granted " + string.Join(", ", permissions));
                OnRequestPermissionsResult(requestCode, permissions, Array.ConvertAll(permissions, p => Permission.Granted));
            });
        }

        public T FindViewById<T>(int id) where T : View
        {
            if (!views.TryGetValue(id, out var view))
                views[id] = view = Activator.CreateInstance<T>();
            return (T)view;
        }

        /// <summary>
        /// The device's only activity that answers with a result is its camera app: it takes a blank
        /// picture, or a video as long as the duration limit, into the EXTRA_OUTPUT file.
        /// </summary>
        public void StartActivityForResult(Intent intent, int requestCode)
        {
            if (PackageManager.QueryIntentActivities(intent, 0).Count == 0)
                throw new ActivityNotFoundException("No Activity found to handle " + intent.Action);
            var path = ((Android.Net.Uri)intent.GetExtra(MediaStore.ExtraOutput)).Path;
            if (intent.Action == MediaStore.ActionVideoCapture)
                File.WriteAllBytes(path, Mp4((int)intent.GetExtra(MediaStore.ExtraDurationLimit)));
            else
            {
                using (var picture = Bitmap.Blank(64, 48, SKColors.White))
                using (var file = File.Create(path))
                    picture.Compress(Bitmap.CompressFormat.Jpeg, 90, file);
            }
            DeviceLog.Print($"[camera] {intent.Action} {path}");
            UiThread.Post(() => OnActivityResult(requestCode, Result.Ok, null));
        }

        /// <summary>The smallest MP4 a player reads the length of: ftyp, then moov holding mvhd.</summary>
        static byte[] Mp4(int seconds)
        {
            var ftyp = Encoding.ASCII.GetBytes("isom\0\0\u0002\0isommp41");
            var mvhd = new byte[100];
            BinaryPrimitives.WriteInt32BigEndian(mvhd.AsSpan(12), 1000);            // timescale: ms
            BinaryPrimitives.WriteInt32BigEndian(mvhd.AsSpan(16), seconds * 1000);  // duration
            BinaryPrimitives.WriteInt32BigEndian(mvhd.AsSpan(20), 0x10000);         // rate 1.0
            BinaryPrimitives.WriteInt16BigEndian(mvhd.AsSpan(24), 0x100);           // volume 1.0
            BinaryPrimitives.WriteInt32BigEndian(mvhd.AsSpan(36), 0x10000);         // identity matrix
            BinaryPrimitives.WriteInt32BigEndian(mvhd.AsSpan(52), 0x10000);
            BinaryPrimitives.WriteInt32BigEndian(mvhd.AsSpan(68), 0x40000000);
            BinaryPrimitives.WriteInt32BigEndian(mvhd.AsSpan(96), 1);               // next track ID
            var file = new MemoryStream();
            file.Write(Box("ftyp", ftyp));
            file.Write(Box("moov", Box("mvhd", mvhd)));
            return file.ToArray();
        }

        static byte[] Box(string type, byte[] body)
        {
            var box = new byte[8 + body.Length];
            BinaryPrimitives.WriteInt32BigEndian(box, box.Length);
            Encoding.ASCII.GetBytes(type, 0, 4, box, 4);
            body.CopyTo(box, 8);
            return box;
        }
    }
}
