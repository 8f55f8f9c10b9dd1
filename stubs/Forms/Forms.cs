// Stand-in for Xamarin.Forms' Android platform: Forms.Init and the platform services it installs
// (the main thread, timers, the animation ticker, named and native sizes, the device's theme).
using System;
using System.IO;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Stubs;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.Android;

namespace Xamarin.Forms
{
    public static class Forms
    {
        public static bool IsInitialized { get; private set; }

        /// <summary>
        /// Both arguments are ignored in this stub; the real Forms.Init sets Forms up on the
        /// Android activity it is given.
        /// </summary>
        public static void Init(global::Android.Content.Context activity, global::Android.OS.Bundle bundle)
        {
            Device.PlatformServices = new AndroidPlatformServices();
            Device.Info = new AndroidDeviceInfo();
            Device.SetIdiom(TargetIdiom.Phone);
            DependencyService.Register<ISystemResourcesProvider, SystemResourcesProvider>();
            IsInitialized = true;
        }

        class AndroidPlatformServices : IPlatformServices
        {
            static readonly HttpClient http = new HttpClient();

            public bool IsInvokeRequired => !UiThread.IsCurrent;

            public string RuntimePlatform => Device.Android;

            public OSAppTheme RequestedTheme => FormsAppCompatActivity.DeviceTheme;

            public void BeginInvokeOnMainThread(Action action) => UiThread.Post(action);

            /// <summary>Like a Handler's PostDelayed: the callback runs on the main thread and again while it returns true.</summary>
            public void StartTimer(TimeSpan interval, Func<bool> callback) =>
                Task.Delay(interval).ContinueWith(_ => UiThread.Post(() =>
                {
                    if (callback())
                        StartTimer(interval, callback);
                }));

            public Ticker CreateTicker() => new MainThreadTicker();

            public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

            public string GetHash(string input) => GetMD5Hash(input);

            public string GetMD5Hash(string input) => Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(input))).ToLowerInvariant();

            public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
            {
                switch (size)
                {
                    case NamedSize.Micro: return 10;
                    case NamedSize.Small: return 14;
                    case NamedSize.Medium: return 17;
                    case NamedSize.Large: return 22;
                    case NamedSize.Body: return 16;
                    case NamedSize.Caption: return 12;
                    case NamedSize.Header: return 96;
                    case NamedSize.Title: return 24;
                    case NamedSize.Subtitle: return 16;
                    default: return 14;
                }
            }

            /// <summary>
            /// Always Color.Default here; on Android the name is looked up among the platform's
            /// colors.
            /// </summary>
            public Color GetNamedColor(string name) => Color.Default;

            public async Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken)
            {
                var response = await http.GetAsync(uri, cancellationToken);
                return response.IsSuccessStatusCode ? await response.Content.ReadAsStreamAsync() : null;
            }

            /// <summary>
            /// Android provides isolated storage; this stub throws instead.
            /// </summary>
            public IIsolatedStorageFile GetUserStoreForApplication() =>
                throw new NotSupportedException("no isolated storage on this device");

            /// <summary>
            /// Only printed here; Android starts an activity to view the URI.
            /// </summary>
            public void OpenUriAction(Uri uri) => DeviceLog.Print("[open] " + uri);

            public void QuitApplication() => DeviceLog.Print("[quit]");

            /// <summary>What a native view would measure: text in 8 x 20 cells, wrapped to the width; controls get their chrome.</summary>
            public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint)
            {
                string text;
                double chrome = 28;
                switch (view)
                {
                    case Label label:
                        text = label.Text ?? label.FormattedText?.ToString() ?? "";
                        chrome = 0;
                        break;
                    case Button button:
                        text = button.Text ?? "";
                        break;
                    case Entry entry:
                        text = string.IsNullOrEmpty(entry.Text) ? entry.Placeholder ?? "" : entry.Text;
                        break;
                    case Editor editor:
                        text = string.IsNullOrEmpty(editor.Text) ? editor.Placeholder ?? "" : editor.Text;
                        break;
                    case SearchBar search:
                        text = string.IsNullOrEmpty(search.Text) ? search.Placeholder ?? "" : search.Text;
                        break;
                    case Picker picker:
                        text = picker.SelectedIndex >= 0 && picker.SelectedIndex < picker.Items.Count ? picker.Items[picker.SelectedIndex] : picker.Title ?? "";
                        break;
                    case DatePicker date:
                        text = date.Date.ToString(date.Format ?? "d");
                        break;
                    default:
                        return new SizeRequest(new Size(40, 40));
                }
                // For example, a 30-character label with width 100 measures 240, so it wraps to 3
                // lines and asks for 100 x 60.
                double width = text.Length * 8;
                double lines = 1;
                if (!double.IsInfinity(widthConstraint) && widthConstraint > 0 && width > widthConstraint)
                {
                    lines = Math.Ceiling(width / widthConstraint);
                    width = widthConstraint;
                }
                return new SizeRequest(new Size(width + (chrome > 0 ? 16 : 0), lines * 20 + chrome), new Size(8, 20));
            }
        }

        class AndroidDeviceInfo : DeviceInfo
        {
            /// <summary>
            /// A fixed density of 3 in this stub; on Android it comes from the display metrics.
            /// </summary>
            public override Size PixelScreenSize => new Size(FormsAppCompatActivity.ScreenWidth * 3, FormsAppCompatActivity.ScreenHeight * 3);

            public override Size ScaledScreenSize => new Size(FormsAppCompatActivity.ScreenWidth, FormsAppCompatActivity.ScreenHeight);

            public override double ScalingFactor => 3;
        }

        class SystemResourcesProvider : ISystemResourcesProvider
        {
            /// <summary>
            /// An empty dictionary here; Android's provider fills in the device styles such as body
            /// and title text.
            /// </summary>
            public IResourceDictionary GetSystemResources() => new ResourceDictionary();
        }

        /// <summary>Animation frames (about 60 a second) run on the main thread while an animation runs.</summary>
        class MainThreadTicker : Ticker
        {
            Timer timer;

            protected override void EnableTimer() =>
                timer = new Timer(_ => UiThread.Post(() => SendSignals()), null, 16, 16);

            protected override void DisableTimer()
            {
                timer?.Dispose();
                timer = null;
            }
        }
    }
}
