// Stands in for the Android SDK's (Mono.Android) Android.Views and Android.Widget parts: views with
// their visibility, and toasts (printed as device events).
using Android.Content;
using Stubs;

namespace Android.Views
{
    public class View : Java.Lang.Object
    {
        public ViewStates Visibility { get; set; }
    }

    public enum ViewStates
    {
        Visible = 0,
        Invisible = 4,
        Gone = 8
    }
}

namespace Android.Widget
{
    public class ImageView : Android.Views.View
    {
    }

    public class Toast : Java.Lang.Object
    {
        readonly string text;

        Toast(string text)
        {
            this.text = text;
        }

        public static Toast MakeText(Context context, string text, ToastLength duration) => new Toast(text);

        public void Show() => DeviceLog.Print("[toast] " + text);
    }

    public enum ToastLength
    {
        Short = 0,
        Long = 1
    }
}
