using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using rentazo.DataManager;
using Stubs;
using Xamarin.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace rentazo.Tests
{
    /// <summary>
    /// One S3 stand-in (moto_server) and one device data folder for the whole run, and a phone
    /// that starts the app for each test as a new app process would (the app's statics start
    /// over). The app keeps its folder in statics, so a new device is the same folder emptied.
    /// </summary>
    public static class TestDevice
    {
        static readonly string home;

        static TestDevice()
        {
            var listener = new TcpListener(System.Net.IPAddress.Loopback, 0);
            listener.Start();
            var port = ((System.Net.IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            var moto = Process.Start(new ProcessStartInfo("moto_server", $"-H 127.0.0.1 -p {port}")
                { RedirectStandardOutput = true, RedirectStandardError = true });
            // Its request log is read and dropped: a full pipe would stop the server.
            moto.BeginOutputReadLine();
            moto.BeginErrorReadLine();
            AppDomain.CurrentDomain.ProcessExit += (s, e) => moto.Kill();
            var url = $"http://127.0.0.1:{port}";
            using (var http = new HttpClient())
            {
                for (var i = 0; ; i++)
                {
                    try
                    {
                        http.PutAsync(url + "/mybjjnotes", null).Result.EnsureSuccessStatusCode();
                        break;
                    }
                    catch (Exception) when (i < 100)
                    {
                        Thread.Sleep(200);
                    }
                }
            }
            home = Path.Combine(Directory.CreateTempSubdirectory("rentazo-device").FullName, "home");
            Directory.CreateDirectory(home);
            Environment.SetEnvironmentVariable("RENTAZO_S3_URL", url);
            Environment.SetEnvironmentVariable("HOME", home);
            Environment.SetEnvironmentVariable("XDG_DOCUMENTS_DIR", home);
        }

        public static string Home => home;

        /// <summary>Starts the app and waits out the splash page; newDevice empties the data folder first.</summary>
        public static Phone Start(bool newDevice = true)
        {
            if (newDevice)
            {
                foreach (var file in Directory.GetFiles(home))
                    File.Delete(file);
            }
            NewProcess();
            var phone = new Phone();
            phone.Start();
            // The counter starts over as in a new process: the splash page's next tick takes the
            // new app past it.
            UiThread.Invoke(() => Constants.SPLASH_APPEAR_COUNTER = 0);
            phone.Wait(3);
            return phone;
        }

        /// <summary>What a new process of the app starts with.</summary>
        static void NewProcess()
        {
            UiThread.WaitIdle();
            UiThread.Invoke(() =>
            {
                typeof(MessagingCenter).GetMethod("ClearSubscribers", BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, null);
                Constants.USER_FOLDER = "";
                LoginManager.Reset();
                SyncManager.ResetDownloadsCompleted();
                SyncManager.ClearOfflineFiles();
                TechniqueDataManager.Techniques.Clear();
                RollDataManager.Rolls.Clear();
                RollSubmissionDataManager.RollSubmissions.Clear();
                BeltDataManager.ListItems.Clear();
                SeminarDataManager.Seminars.Clear();
                TournamentDataManager.Tournaments.Clear();
                MatchDataManager.ListItems.Clear();
                NoteDataManager.Notes.Clear();
                TeamDataManager.ListItems.Clear();
                TeamMemberDataManager.ListItems.Clear();
                AttendanceDataManager.ListItems.Clear();
                BeltPromotionDataManager.ListItems.Clear();
                MediaDataManager.Medias.Clear();
                MediaDataManager.ResetActiveObjectsAndFilters();
                SettingsDataManager.UpdateSettings(new Settings(), false);
            });
            lock (UiThread.Errors)
                UiThread.Errors.Clear();
            lock (DeviceLog.Lines)
                DeviceLog.Lines.Clear();
        }

        public static string NewUser() => "u" + Guid.NewGuid().ToString("N").Substring(0, 10);

        /// <summary>Waits (up to 15 s) until the screen holds text, and returns the screen.</summary>
        public static string WaitFor(this Phone phone, string text)
        {
            var screen = phone.Screen();
            for (var i = 0; i < 75 && !screen.Contains(text); i++)
            {
                Thread.Sleep(200);
                screen = phone.Screen();
            }
            Assert.True(screen.Contains(text), $"not on the screen: {text}\n{screen}\n{string.Join("\n", phone.Log.TakeLast(10))}");
            return screen;
        }

        /// <summary>Registers a new user through the login page and waits for the home page signed in.</summary>
        public static string Register(this Phone phone, string user, string password = "secret")
        {
            phone.Tap("bottomToolbar.btnThree");
            phone.Type("userName", user);
            phone.Type("email", user + "@example.com");
            phone.Type("password", password);
            phone.Tap("btnRegister");
            return phone.SignedIn();
        }

        public static string Login(this Phone phone, string user, string password = "secret")
        {
            phone.Tap("bottomToolbar.btnThree");
            phone.Type("userName", user);
            phone.Type("password", password);
            phone.Tap("btnLogin");
            return phone.SignedIn();
        }

        /// <summary>Home signed in, with every data file downloaded (saves are dropped before that).</summary>
        static string SignedIn(this Phone phone)
        {
            var screen = phone.WaitFor("bottomToolbar.btnThree: Button \"Settings\"");
            for (var i = 0; i < 75 && !SyncManager.DownloadsCompleted(); i++)
                Thread.Sleep(200);
            Assert.True(SyncManager.DownloadsCompleted());
            phone.Wait(0.5);
            return screen;
        }

        /// <summary>Answers the Add sheet on the home page.</summary>
        public static string Add(this Phone phone, string what)
        {
            phone.Tap("bottomToolbar.btnTwo");
            return phone.Choose(what);
        }

        public static void NoCrash(this Phone phone) => Assert.Empty(phone.Crashes);

        /// <summary>Whether the key is in the app's bucket on the S3 stand-in.</summary>
        public static bool OnServer(string key)
        {
            try
            {
                S3Utils.S3Client.GetObjectMetadataAsync("mybjjnotes", key).Wait();
                return true;
            }
            catch (AggregateException)
            {
                return false;
            }
        }

        /// <summary>The user's file as stored on S3 (salt, then the encrypted data), or null; with no user, an account file.</summary>
        public static byte[] ServerFile(string user, string name)
        {
            try
            {
                using (var response = S3Utils.S3Client.GetObjectAsync("mybjjnotes", user == null ? name : user + "_files/" + name).Result)
                using (var bytes = new MemoryStream())
                {
                    response.ResponseStream.CopyTo(bytes);
                    return bytes.ToArray();
                }
            }
            catch (AggregateException)
            {
                return null;
            }
        }

        /// <summary>The user's data file on S3 decrypted as the app reads it, or "" when there is none.</summary>
        public static string ServerText(string user, string name)
        {
            var data = ServerFile(user, name);
            return data == null ? "" : Crypto.DecryptAes(data.Skip(16).ToArray(), "ENCRYPTION_PASSWORD_PLACEHOLDER", data.Take(16).ToArray());
        }
    }
}
