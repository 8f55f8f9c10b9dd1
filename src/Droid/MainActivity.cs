/*
 * Runs the Android side of the app. It starts Xamarin.Forms, ads and image caching, then listens
 * on MessagingCenter for pages asking to add media, log in or share. Adding media checks camera
 * permissions, asks for them if they are missing and keeps the photo or video choice in
 * useTakePicture so OnRequestPermissionsResult can resume it. UseCamera points a capture intent at
 * a file in Statics.PICTUREDIR and keeps that file in Statics.PICTUREFILE. OnActivityResult moves
 * the file into the personal folder, records a Media entry and reports to the main page through
 * SetMediaMode and UpdateMedia.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Android;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Gms.Ads;
using Android.Graphics;
using Android.Media;
using Android.OS;
using Android.Provider;
using Android.Runtime;
using Android.Widget;
using FFImageLoading.Forms.Platform;
using Java.IO;
using Java.Lang;
using LoginScreen;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Environment = Android.OS.Environment;
using Exception = System.Exception;
using Math = System.Math;

namespace rentazo.Droid
{
    /// <summary>
    /// The listed ConfigurationChanges are handled by the activity itself instead of recreating it,
    /// so rotation or a UI mode switch keeps Instance, thisApp and the MessagingCenter
    /// subscriptions.
    /// </summary>
    [Activity(Label = "My Bjj Notes", Icon = "@drawable/icon", Theme = "@style/MyTheme", MainLauncher = true, ConfigurationChanges = Android.Content.PM.ConfigChanges.ScreenSize | Android.Content.PM.ConfigChanges.Orientation | Android.Content.PM.ConfigChanges.UiMode)]
    public class MainActivity : FormsAppCompatActivity
    {
        /// <summary>
        /// The loaded Forms App; its MainPage receives every message this activity sends.
        /// </summary>
        private App thisApp;
        /// <summary>
        /// A new timer is created on each login request; it only schedules the back button once.
        /// </summary>
        private System.Timers.Timer currentTimer;
        /// <summary>
        /// Static and set in OnCreate, so code without an activity reference can reach the title
        /// bar image.
        /// </summary>
        public static ImageView TitleBarImage;

        internal static MainActivity Instance { get; private set; }
        /// <summary>
        /// Request codes for StartActivityForResult; OnActivityResult tells photo and video results
        /// apart by them.
        /// </summary>
        public static readonly int TakePhotoId = 1000;
        public static readonly int TakeVideoId = 2000;

        /// <summary>
        /// Asked for together, and HasCameraPermissions needs both to be granted before the camera
        /// is used directly.
        /// </summary>
        string[] PermissionsCamera =
        {
            Manifest.Permission.Camera,
            Manifest.Permission.RecordAudio
        };

        string[] PermissionsStorage =
        {
            Manifest.Permission.WriteExternalStorage
        };

        /// <summary>
        /// Codes passed to RequestPermissions and matched in OnRequestPermissionsResult.
        /// </summary>
        private const int RequestCameraId = 0;
        private const int RequestStorageId = 1;
        /// <summary>
        /// Holds the photo (true) or video (false) choice while the camera permission dialog is
        /// open.
        /// </summary>
        private bool useTakePicture;

        protected override void OnCreate(Bundle bundle)
        {
            Instance = this;
            // Needed to stop me from getting file:// security issues when creating media files
            StrictMode.SetVmPolicy(new StrictMode.VmPolicy.Builder().Build());
            // Toolbar and tab layouts must be set before base.OnCreate for the Forms activity to
            // use them.
            TabLayoutResource = Resource.Layout.Tabbar;
            ToolbarResource = Resource.Layout.Toolbar;
            base.OnCreate(bundle);

            Xamarin.Essentials.Platform.Init(this, bundle);
            MobileAds.Initialize(this, "ca-app-pub-XXXXXXXXXXXXXXXX~XXXXXXXXXX");

            Xamarin.Forms.Forms.Init(this, bundle);
            CachedImageRenderer.Init(true);

            thisApp = new App();
            LoadApplication(thisApp);

            // The back image in the title bar starts hidden.
            TitleBarImage = FindViewById<ImageView>(Resource.Id.imgBackTitleBar);
            TitleBarImage.Visibility = Android.Views.ViewStates.Invisible;

            AddSubscriptions();

            // When storage is already granted, the folder is made now; otherwise it is made in
            // OnRequestPermissionsResult once the user grants access.
            if (!HasStoragePermissions())
            {
                RequestStoragePermissions();
            }
            else
            {
                CreateDirectoryForPictures();
            }
        }

        private void AddSubscriptions()
        {
            // The activity subscribes, as it outlives the MainPage that a theme change replaces;
            // the bool from OnClickAddMedia is true for a photo and false for a video.
            MessagingCenter.Subscribe<Page, bool>(this, "OnClickAddMedia", (sender, arg) => { SubscribeToAddMedia(arg); });
            MessagingCenter.Subscribe<Page, bool>(this, "OnClickLogin", (sender, arg) => { SubscribeToLogin(); });
            MessagingCenter.Subscribe<Page, bool>(this, "OnClickShare", (sender, arg) => { SubscribeToShare();  });
        }

        private void SubscribeToLogin()
        {
            // Shows the login screen, removes its login button, then adds a back button 300 ms
            // later through the timer.
            LoginScreenControl<CredentialsProvider, DefaultLoginScreenMessages>.Activate(this);

            LoginManager.RemoveLoginButton();

            currentTimer = new System.Timers.Timer();
            currentTimer.Interval = 300;
            currentTimer.Enabled = true;
            currentTimer.Elapsed += Timer_Elapsed;
            currentTimer.Start();
        }

        /// <summary>
        /// Elapsed fires on a thread-pool thread, so the view change is sent to the main thread;
        /// stopping the timer there keeps it from repeating every 300 ms.
        /// </summary>
        private void Timer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                LoginManager.AddBackButton();
                currentTimer.Stop();
                currentTimer.Enabled = false;
            });
        }

        private void SubscribeToShare()
        {
            Intent shareIntent = new Intent(Intent.ActionSend);
            shareIntent.SetType("text/plain");
            string sharingString = "Look at this cool app I found:\nhttps://www.grappling-journal.example/app/";
            shareIntent.PutExtra(Intent.ExtraText, sharingString);
            // A chooser lets the user pick the receiving app each time.
            StartActivity(Intent.CreateChooser(shareIntent, "Share My Bjj Notes"));
        }

        private bool HasCameraPermissions()
        {
            return CheckSelfPermission(Manifest.Permission.Camera)
                   == Permission.Granted
                   && CheckSelfPermission(Manifest.Permission.RecordAudio)
                   == Permission.Granted;
        }

        private void RequestCameraPermissions()
        {
            RequestPermissions(PermissionsCamera, RequestCameraId);
        }

        private bool HasStoragePermissions()
        {
            return CheckSelfPermission(Manifest.Permission.WriteExternalStorage)
                   == Permission.Granted;
        }

        private void RequestStoragePermissions()
        {
            RequestPermissions(PermissionsStorage, RequestStorageId);
        }

        /// <summary>
        /// Builds the MyBjjNotes folder under the public Pictures directory, stores it in
        /// Statics.PICTUREDIR for UseCamera and SaveMedia, and creates it if absent.
        /// </summary>
        public static void CreateDirectoryForPictures()
        {
            Statics.PICTUREDIR = new Java.IO.File(
                Environment.GetExternalStoragePublicDirectory(
                    Environment.DirectoryPictures), "MyBjjNotes");
            if (!System.IO.Directory.Exists(Statics.PICTUREDIR.Path))
            {
                System.IO.Directory.CreateDirectory(Statics.PICTUREDIR.Path);
            }
        }

        public async override void OnRequestPermissionsResult(int requestCode,
                                                        string[] permissions, [GeneratedEnum] Permission[] grantResults)
        {
            // Only the first result is read, which is the first permission in the requested array.
            // An empty result from a cancelled dialog, or a denial, does nothing.
            switch (requestCode)
            {
                case RequestCameraId:
                    if (grantResults.Length > 0 && grantResults[0] == Permission.Granted)
                    {
                        // Resumes the capture with the choice saved before the dialog opened.
                        UseCamera(useTakePicture);
                    }
                    break;
                case RequestStorageId:
                    if (grantResults.Length > 0 && grantResults[0] == Permission.Granted)
                    {
                        CreateDirectoryForPictures();
                    }
                    break;
            }
        }

        private void SubscribeToAddMedia(bool takePicture)
        {
            if (HasCameraPermissions())
            {
                UseCamera(takePicture);
            }
            else
            {
                useTakePicture = takePicture;
                RequestCameraPermissions();
            }
        }

        private void UseCamera(bool takePicture)
        {
            // With no app to handle image capture, nothing is launched and no message is sent.
            if (!IsThereAnAppToTakePictures())
            {
                return;
            }

            try
            {
                // Media mode is switched on before launching; if building or starting the intent
                // throws, the catch switches it back off.
                MessagingCenter.Send(thisApp.MainPage, "SetMediaMode", true);

                if (takePicture)
                {

                    Intent intent = new Intent(MediaStore.ActionImageCapture);
                    Media m = MediaDataManager.GetNewMedia();
                    string fileName = "norrotec_" + m.ID + ".jpg";
                    Statics.PICTUREFILE =
                    new Java.IO.File(Statics.PICTUREDIR, fileName);
                    intent.PutExtra(MediaStore.ExtraOutput, Android.Net.Uri.FromFile(Statics.PICTUREFILE));
                    StartActivityForResult(intent, TakePhotoId);
                }
                else
                {
                    Intent intent = new Intent(MediaStore.ActionVideoCapture);
                    // The limit comes from settings and is read by the camera app in seconds.
                    intent.PutExtra(MediaStore.ExtraDurationLimit,SettingsDataManager.GetSettings().MaxVideoLength);
                    Media m = MediaDataManager.GetNewMedia();
                    string fileName = "norrotec_" + m.ID + ".mp4";
                    Statics.PICTUREFILE =
                    new Java.IO.File(Statics.PICTUREDIR, fileName);
                    intent.PutExtra(MediaStore.ExtraOutput, Android.Net.Uri.FromFile(Statics.PICTUREFILE));
                    StartActivityForResult(intent, TakeVideoId);

                }
               
            }
            catch (Exception)
            {
                MessagingCenter.Send(thisApp.MainPage, "SetMediaMode", false);
                
            }
        }

        private bool IsThereAnAppToTakePictures()
        {
            Intent intent = new Intent(MediaStore.ActionImageCapture);
            IList<ResolveInfo> availableActivities =
            PackageManager.QueryIntentActivities(intent,
            PackageInfoFlags.MatchDefaultOnly);
            return availableActivities != null &&
            availableActivities.Count > 0;
        }

        protected override async void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            // Media mode is reset and UpdateMedia is sent for every result. After a cancel or a
            // non-Ok result, m stays null and the page receives null.
            base.OnActivityResult(requestCode, resultCode, data);
            Media m = null;
            if (requestCode == TakePhotoId && resultCode == Result.Ok)
            {
                // A Media from GetNewMedia supplies the ID for the stored file name, and the
                // captured file is moved from the pictures folder into the personal folder.
                m = MediaDataManager.GetNewMedia();
                string picName = "norrotec_" + m.ID + ".jpg";
                string downloadspath = System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal), picName);
                System.IO.File.Move(Statics.PICTUREFILE.Path, downloadspath);

                // The copy into the public library is optional; the personal-folder file is what
                // m.Source names.
                if (SettingsDataManager.GetSettings().SaveMediaToLibrary)
                {
                    SaveMedia(picName);
                }
                m.Date = DateTime.Now;
                m.Source = picName;
                m.Type = MediaType.Picture;
                MediaDataManager.AddMedia(m);
            }
            else if (requestCode == TakeVideoId && resultCode == Result.Ok)
            {
                // The video branch records nothing unless the camera app actually wrote the file.
                if (System.IO.File.Exists(Statics.PICTUREFILE.Path))
                {
                    m = MediaDataManager.GetNewMedia();
                    string picName = "norrotec_" + m.ID + ".mp4";

                    string downloadspath = System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal), picName);
                    System.IO.File.Move(Statics.PICTUREFILE.Path, downloadspath);

                    if (SettingsDataManager.GetSettings().SaveMediaToLibrary)
                    {
                        SaveMedia(picName);
                    }
                    m.Date = DateTime.Now;
                    m.Source = picName;
                    m.Type = MediaType.Video;

                    var retriever = new MediaMetadataRetriever();
                    retriever.SetDataSource(downloadspath);
                    // The Duration metadata is a string of milliseconds.
                    var durationAsMilliseconds = Long.ParseLong(retriever.ExtractMetadata(MetadataKey.Duration));
                    retriever.Release();
                    // Integer division throughout: 125000 ms gives 125 s, 0 hours, 2 minutes and 5
                    // seconds, so the text is "2:05".
                    var durationAsSeconds = (durationAsMilliseconds / 1000);
                    long hours = durationAsSeconds / 3600;
                    long minutes = (durationAsSeconds - (hours * 3600)) / 60;
                    long seconds = durationAsSeconds - (hours * 3600 + minutes * 60);
                    m.VideoDuration = $"{minutes}:{seconds.ToString("D2")}";

                    MediaDataManager.AddMedia(m);
                }
                
            }

            MessagingCenter.Send(thisApp.MainPage, "SetMediaMode", false);
            MessagingCenter.Send(thisApp.MainPage, "UpdateMedia", m);
        }

        /// <summary>
        /// Copies a file from the personal folder into the public pictures folder and has it
        /// scanned. Without storage permission it only asks for it; a later grant goes through
        /// OnRequestPermissionsResult, which only creates the folder.
        /// </summary>
        public void SaveMedia(string picName)
        {
            if (!HasStoragePermissions())
            {
                RequestStoragePermissions();
            }
            else
            {
                string downloadspath = System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal), picName);
                // The prefix is year, month, day, 12-hour hour, minute and AM/PM joined by
                // underscores, so copies made in the same minute get the same name.
                string filePrefix = System.DateTime.Now.ToString("yyyy_MM_dd_hh_mm_tt_");
                string newPicFile = System.IO.Path.Combine(Statics.PICTUREDIR.Path, filePrefix + picName);

                // With neither file present there is nothing to copy or scan.
                if (!System.IO.File.Exists(downloadspath) && !System.IO.File.Exists(newPicFile))
                {
                   return;
                }

                // An existing target is not copied again but is still scanned below.
                if (System.IO.File.Exists(downloadspath) && !System.IO.File.Exists(newPicFile))
                {
                    System.IO.File.Copy(downloadspath, newPicFile, true);
                }
                // Scanning makes the new file visible to gallery apps; the listener ignores the
                // callbacks.
                MediaScannerConnection.ScanFile(this.BaseContext, new string[] { newPicFile }, null, new MediaScannerClient());
            }
        }

        /// <summary>
        /// Opens the store page for rating. It uses the market scheme when the store package is
        /// installed and a browser URL otherwise.
        /// </summary>
        public void RateAndReview()
        {
            Context context = Android.App.Application.Context;
            string appPackageName = "com.pelbedor.mybjjnotes";
            try
            {
                string marketPackageName = "com.android.vending";

                // if package  is not found, will jump to catch 
                context.PackageManager.GetPackageInfo(marketPackageName, PackageInfoFlags.Activities);

                // This link uses the running app's own PackageName, while the browser fallback
                // uses the fixed appPackageName.
                Intent intent = new Intent(Intent.ActionView, Android.Net.Uri.Parse("market" + "://details?id=" + context.PackageName));
                intent.AddFlags(ActivityFlags.NewTask);
                context.StartActivity(intent);
            }
            // package/app not found (no market on device), or no activity takes the market link
            catch (Exception e) when (e is PackageManager.NameNotFoundException || e is ActivityNotFoundException)
            {
                if (!string.IsNullOrEmpty(appPackageName))
                {
                    string url = "https://play.google.com/store/apps/details?id=" + appPackageName;
                    Intent intent = new Intent(Intent.ActionView, Android.Net.Uri.Parse(url));
                    // NewTask is needed because the start comes from the application context, not
                    // an activity.
                    intent.AddFlags(ActivityFlags.NewTask | ActivityFlags.ResetTaskIfNeeded);
                    context.StartActivity(intent);
                 }
            }
        }
    }

     /// <summary>
     /// An empty scan listener. Deriving from Java.Lang.Object lets it be handed to the Java
     /// MediaScannerConnection API.
     /// </summary>
     public class MediaScannerClient : Java.Lang.Object, MediaScannerConnection.IOnScanCompletedListener
    {
        public void OnMediaScannerConnected()
        {
        }

        public void OnScanCompleted(string path, Android.Net.Uri uri)
        {
        }
    }
}
