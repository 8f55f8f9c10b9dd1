// Stands in for the Android SDK's (Mono.Android) Android.Content.PM part: the package manager (the
// camera and store apps count as installed; the app's own package and version) and its enums.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Android.App;
using Android.Provider;

namespace Android.Content.PM
{
    public class PackageManager : Java.Lang.Object
    {
        const string StorePackage = "com.android.vending";

        /// <summary>
        /// The flags are ignored, and only the image and video capture actions find one empty
        /// ResolveInfo; Android returns every matching activity.
        /// </summary>
        public IList<ResolveInfo> QueryIntentActivities(Intent intent, PackageInfoFlags flags)
        {
            var found = new List<ResolveInfo>();
            if (intent.Action == MediaStore.ActionImageCapture || intent.Action == MediaStore.ActionVideoCapture)
                found.Add(new ResolveInfo());
            return found;
        }

        public PackageInfo GetPackageInfo(string packageName, PackageInfoFlags flags)
        {
            if (packageName == StorePackage)
                return new PackageInfo { PackageName = packageName };
            if (packageName != Context.AppPackage)
                throw new NameNotFoundException(packageName);
            var version = AppVersion();
            return new PackageInfo
            {
                PackageName = packageName,
                VersionName = version.ToString(3),
                LongVersionCode = version.Major * 10000 + version.Minor * 100 + version.Build
            };
        }

        /// <summary>The version of the assembly that holds the [Activity(MainLauncher = true)] class.</summary>
        static Version AppVersion()
        {
            var stubs = typeof(PackageManager).Assembly;
            var app = AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(a =>
                !a.IsDynamic && (a == stubs || a.GetReferencedAssemblies().Any(r => r.Name == stubs.GetName().Name))
                && a.GetTypes().Any(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true));
            if (app == null)
                throw new NameNotFoundException(Context.AppPackage);
            return app.GetName().Version;
        }

        public class NameNotFoundException : Exception
        {
            public NameNotFoundException(string name) : base(name)
            {
            }
        }
    }

    public class PackageInfo : Java.Lang.Object
    {
        public string PackageName { get; set; }
        public string VersionName { get; set; }
        public long LongVersionCode { get; set; }
    }

    public class ResolveInfo : Java.Lang.Object
    {
    }

    [Flags]
    public enum PackageInfoFlags
    {
        Activities = 0x1,
        MatchDefaultOnly = 0x10000
    }

    public enum Permission
    {
        Denied = -1,
        Granted = 0
    }

    [Flags]
    public enum ConfigChanges
    {
        Orientation = 0x80,
        UiMode = 0x200,
        ScreenSize = 0x400
    }
}
