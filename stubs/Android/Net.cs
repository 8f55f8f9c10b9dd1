// Stands in for the Android SDK's (Mono.Android) Android.Net part: Uri, and a ConnectivityManager
// that reports the machine's own network interfaces.
using System.Linq;
using System.Net.NetworkInformation;

namespace Android.Net
{
    public class Uri : Java.Lang.Object
    {
        readonly string text;

        Uri(string text)
        {
            this.text = text;
        }

        public static Uri Parse(string uriString) => new Uri(uriString);

        public static Uri FromFile(Java.IO.File file) => new Uri(new System.Uri(file.AbsolutePath).AbsoluteUri);

        public string Path => new System.Uri(text).LocalPath;

        public override string ToString() => text;
    }

    public class ConnectivityManager : Java.Lang.Object
    {
        /// <summary>Null without any interface; connected when one is up (loopback, which Linux reports as Unknown, counts).</summary>
        public NetworkInfo ActiveNetworkInfo
        {
            get
            {
                var interfaces = NetworkInterface.GetAllNetworkInterfaces();
                if (interfaces.Length == 0)
                    return null;
                return new NetworkInfo(interfaces.Any(i => i.OperationalStatus == OperationalStatus.Up
                                                           || i.NetworkInterfaceType == NetworkInterfaceType.Loopback));
            }
        }
    }

    public class NetworkInfo : Java.Lang.Object
    {
        internal NetworkInfo(bool connected)
        {
            IsConnected = connected;
        }

        public bool IsConnected { get; }
    }
}
