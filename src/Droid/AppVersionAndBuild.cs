/*
 * The assembly attribute registers this class so DependencyService can resolve IAppVersionAndBuild
 * on Android.
 */
using Android.Content.PM;
using rentazo.DependencyServices;

[assembly: Xamarin.Forms.Dependency(typeof(rentazo.Droid.AppVersionAndBuild))]
namespace rentazo.Droid
{
    /// <summary>
    /// The version name and build number of the installed package (SettingsPage).
    /// </summary>
    public class AppVersionAndBuild : IAppVersionAndBuild
    {
        /// <summary>
        /// Queried from the package manager on every access, with no flags, so each getter makes a
        /// fresh lookup.
        /// </summary>
        static PackageInfo PackageInfo =>
            Android.App.Application.Context.PackageManager.GetPackageInfo(Android.App.Application.Context.PackageName, 0);

        public string GetVersionNumber()
        {
            return PackageInfo.VersionName;
        }

        public string GetBuildNumber()
        {
            // The long version code is returned as its decimal text.
            return PackageInfo.LongVersionCode.ToString();
        }
    }
}
