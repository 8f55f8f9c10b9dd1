// Stands in for the Android SDK's (Mono.Android) Android.Content part: the context, intents and
// what starting an activity opens on the phone.
using System;
using System.Collections.Generic;
using Android.Content.PM;
using Android.Net;
using Stubs;

namespace Android.Content
{
    public class Context : Java.Lang.Object
    {
        public const string ConnectivityService = "connectivity";
        internal const string AppPackage = "com.pelbedor.mybjjnotes";
        static readonly PackageManager packageManager = new PackageManager();

        public string PackageName => AppPackage;

        public PackageManager PackageManager => packageManager;

        /// <summary>
        /// Only the connectivity service exists in this stub; any other name gives null, while
        /// Android offers many more system services.
        /// </summary>
        public Java.Lang.Object GetSystemService(string name) => name == ConnectivityService ? new ConnectivityManager() : null;

        /// <summary>
        /// Prints what the phone opens: the share chooser, the store or the browser. Outside an
        /// activity, as on a phone, the intent must ask for a new task.
        /// </summary>
        public void StartActivity(Intent intent)
        {
            if (!(this is Android.App.Activity) && !intent.Flags.HasFlag(ActivityFlags.NewTask))
                throw new Android.Util.AndroidRuntimeException("Calling startActivity() from outside of an Activity context requires the FLAG_ACTIVITY_NEW_TASK flag.");
            // Nothing is resolved here: unlike Android, no ActivityNotFoundException is thrown
            // when no app handles the intent, and the intent is only printed.
            if (intent.Action == Intent.ActionChooser)
            {
                var target = (Intent)intent.GetExtra(Intent.ExtraIntent);
                DeviceLog.Print($"[share] {intent.GetExtra(Intent.ExtraTitle)}: {target.GetExtra(Intent.ExtraText)}");
            }
            else
                DeviceLog.Print($"[activity] {intent.Action} {intent.Data}");
        }
    }

    public class Intent : Java.Lang.Object
    {
        public const string ActionSend = "android.intent.action.SEND";
        public const string ActionView = "android.intent.action.VIEW";
        public const string ActionChooser = "android.intent.action.CHOOSER";
        public const string ExtraText = "android.intent.extra.TEXT";
        public const string ExtraIntent = "android.intent.extra.INTENT";
        public const string ExtraTitle = "android.intent.extra.TITLE";

        readonly Dictionary<string, object> extras = new Dictionary<string, object>();
        string type;
        ActivityFlags flags;

        public Intent(string action)
        {
            Action = action;
        }

        public Intent(string action, Android.Net.Uri uri) : this(action)
        {
            Data = uri;
        }

        public string Action { get; }

        public Android.Net.Uri Data { get; }

        public static Intent CreateChooser(Intent target, string title) =>
            new Intent(ActionChooser).PutExtra(ExtraIntent, target).PutExtra(ExtraTitle, title);

        /// <summary>
        /// The type is stored but never used to match activities in this stub, unlike Android.
        /// </summary>
        public Intent SetType(string type)
        {
            this.type = type;
            return this;
        }

        public ActivityFlags Flags => flags;

        public Intent AddFlags(ActivityFlags flags)
        {
            this.flags |= flags;
            return this;
        }

        public Intent PutExtra(string name, string value) => Put(name, value);

        public Intent PutExtra(string name, int value) => Put(name, value);

        public Intent PutExtra(string name, Java.Lang.Object value) => Put(name, value);

        internal object GetExtra(string name) => extras.TryGetValue(name, out var value) ? value : null;

        Intent Put(string name, object value)
        {
            extras[name] = value;
            return this;
        }
    }

    [Flags]
    public enum ActivityFlags
    {
        ResetTaskIfNeeded = 0x200000,
        NewTask = 0x10000000
    }

    public class ActivityNotFoundException : Exception
    {
        public ActivityNotFoundException(string message) : base(message)
        {
        }
    }
}

namespace Android.Util
{
    public class AndroidRuntimeException : Exception
    {
        public AndroidRuntimeException(string message) : base(message)
        {
        }
    }
}
