/*
 * Checks that the settings page's values are kept, follow the user to another started phone on
 * login, and change how videos are recorded and saved. It also checks that logout and account
 * deletion clear the device and the server. Kept reads the three settings the page changes as one
 * tuple, so a single assertion compares them all.
 */
using System;
using System.IO;
using System.Linq;
using Xunit;

namespace rentazo.Tests
{
    /// <summary>Settings: kept and uploaded, version, rate app, logout and delete account.</summary>
    public class SettingsTests
    {
        /// <summary>
        /// Order: max video length, technique status interval in weeks, save media to library.
        /// </summary>
        static (int, int, bool) Kept()
        {
            var settings = SettingsDataManager.GetSettings();
            return (settings.MaxVideoLength, settings.TechniqueStatusWeekInterval, settings.SaveMediaToLibrary);
        }

        [Fact]
        public void ChangedSettingsAreKeptUploadedAndUsed()
        {
            var user = TestDevice.NewUser();
            var phone = TestDevice.Start();
            phone.Register(user);
            var screen = phone.Tap("bottomToolbar.btnThree");
            // The version label is digits and dots, a dash, then digits; the leading newline
            // anchors it to the start of a screen line.
            Assert.Matches("\nversion: Label \"[0-9.]+ - [0-9]+\"", screen);
            Assert.Contains($"userName: Label \"{user}\"", screen);
            // Rate keeps the app on the settings page and shows up in the phone log as a VIEW
            // intent.
            Assert.StartsWith("== SettingsPage", phone.Tap("btnRate"));
            Assert.Contains(phone.Log, line => line.StartsWith("[activity] android.intent.action.VIEW market://details?id="));
            // 10, 3 and the saveMedia toggle from off to on are the values asserted once the page
            // is left.
            phone.Pick("maxVideoLength", 10);
            phone.Pick("techniqueInterval", 3);
            phone.Toggle("saveMedia");
            phone.Back();
            Assert.Equal((10, 3, true), Kept());

            // A video is as long as the setting allows and is copied to the gallery too.
            phone.Add("Media");
            phone.Choose("Video");
            phone.WaitFor("lblMediaData: Label \"0 Pictures / 1 Videos\"");
            // The recorded duration equals the 10 seconds picked above.
            Assert.Equal("0:10", MediaDataManager.Medias.Single().VideoDuration);
            // With saveMedia on, the new video is also copied to the gallery, logged under a name
            // that ends in _norrotec_1.mp4.
            Assert.Contains(phone.Log, line => line.StartsWith("[gallery] ") && line.EndsWith("_norrotec_1.mp4"));

            // After logging in on a newly started phone, the same three values are read back.
            var fresh = TestDevice.Start();
            fresh.Login(user);
            Assert.Equal((10, 3, true), Kept());
            fresh.NoCrash();
        }

        [Fact]
        public void LogoutEmptiesTheAppAndDeleteAccountRemovesTheUser()
        {
            var user = TestDevice.NewUser();
            var phone = TestDevice.Start();
            phone.Register(user);
            phone.Add("Technique");
            phone.Type("editName", "Armbar");
            phone.Back();
            phone.Add("Media");
            phone.Choose("Picture");
            phone.WaitFor("lblMediaData: Label \"1 Pictures / 0 Videos\"");

            phone.Tap("bottomToolbar.btnThree");
            Assert.StartsWith("== SettingsPage", phone.Tap("btnLogout"));
            phone.Choose("Ok");
            // Logout returns to the main page with a Log in button and the empty placeholders,
            // clears the user name and removes the norrotec_ files from the device.
            var screen = phone.WaitFor("bottomToolbar.btnThree: Button \"Log in\"");
            Assert.StartsWith("== rentazoPage", screen);
            Assert.Contains("lblTechniqueName: Label \"No Techniques\"", screen);
            Assert.Contains("lblMediaData: Label \"No Media\"", screen);
            Assert.Contains("lblNoteSubject: Label \"Welcome to My Bjj...\"", screen);
            Assert.Equal("", LoginManager.GetUserName());
            Assert.Empty(Directory.GetFiles(TestDevice.Home, "norrotec_*"));

            // Logging in again brings the technique back from the server.
            phone.Login(user);
            phone.WaitFor("lblTechniqueName: Label \"Armbar\"");
            phone.Tap("bottomToolbar.btnThree");
            Assert.StartsWith("== SettingsPage", phone.Tap("btnDelete"));
            phone.Choose("Ok");
            screen = phone.WaitFor("bottomToolbar.btnThree: Button \"Log in\"");
            Assert.Contains("lblTechniqueName: Label \"No Techniques\"", screen);
            // Deleting removes both forms of the account file and the user's data files from the
            // server.
            Assert.False(TestDevice.OnServer(user + ".dat") || TestDevice.OnServer(user + "@example.com.dat"));
            Assert.DoesNotContain(new[] { "settings.json", "techniques.json", "medias.json" }, name => TestDevice.OnServer(user + "_files/" + name));

            phone.Tap("bottomToolbar.btnThree");
            phone.Type("userName", user);
            phone.Type("password", "secret");
            phone.Tap("btnLogin");
            // Logging in after deletion is refused.
            phone.WaitFor("lblMessage: Label \"Username does not exist\"");
            phone.NoCrash();
        }
    }
}
