// Stands in for what the Android head gets beside the SDK: Google Mobile Ads' MobileAds
// (Xamarin.GooglePlayServices.Ads), Xamarin.Essentials' Android Platform.Init, and the resource ids
// that the Android build generates for the app (rentazo.Droid.Resource).
using Android.App;
using Android.Content;
using Android.OS;

namespace Android.Gms.Ads
{
    public static class MobileAds
    {
        /// <summary>There is no ad network on this device: nothing to set up.</summary>
        public static void Initialize(Context context, string applicationCode)
        {
        }
    }
}

namespace Xamarin.Essentials
{
    public static class Platform
    {
        /// <summary>Nothing of Essentials beyond this call is used by the app, so nothing is kept.</summary>
        public static void Init(Activity activity, Bundle bundle)
        {
        }
    }
}

namespace rentazo.Droid
{
    public partial class Resource
    {
        public partial class Layout
        {
            public const int Tabbar = 0x7f0b0001;
            public const int Toolbar = 0x7f0b0002;
        }

        public partial class Id
        {
            public const int imgBackTitleBar = 0x7f080001;
        }
    }
}
