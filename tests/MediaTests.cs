/*
 * Drives a simulated phone through the camera and media screens, then checks the results in three
 * places: the device folder, the server and the data managers. Each test registers a fresh user
 * and takes pictures or videos through the "Take Picture or Video?" sheet. It then asserts on
 * screen dumps, the count on the Media button and files named with the norrotec_ prefix. OnServer
 * polls because an upload can finish after the screen has already changed, while OnDevice checks
 * the home folder at once. The second test empties the gallery folder first, so the saved-file
 * check sees only what that run wrote.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using rentazo.DataManager;
using Stubs;
using Xamarin.Forms;
using Xunit;

namespace rentazo.Tests
{
    /// <summary>Media: taken on an entry's page or from the Add sheet, listed, viewed, selected, saved and deleted.</summary>
    public class MediaTests
    {
        /// <summary>Whether the user's file is on S3, waiting (up to 5 s) for the expected answer.</summary>
        static bool OnServer(string user, string name, bool expected)
        {
            // Starting from the opposite of the expected answer makes the loop run at least once;
            // the last answer seen is returned, so a file that never reaches the expected state
            // gives back the other value.
            var found = !expected;
            // At most 50 checks 100 ms apart, about 5 s, stopping as soon as the answer matches.
            for (var i = 0; i < 50 && found != expected; i++)
            {
                found = TestDevice.OnServer(user + "_files/" + name);
                if (found != expected)
                    Thread.Sleep(100);
            }
            return found;
        }

        /// <summary>
        /// Looks only in the device home folder, not in the gallery.
        /// </summary>
        static bool OnDevice(string name) => File.Exists(Path.Combine(TestDevice.Home, name));

        /// <summary>Taps the bottom bar button and expects exactly one "Take Picture or Video?" sheet.</summary>
        static void Camera(Phone phone, string button, string answer)
        {
            // The screen dump is split into lines, and Assert.Single fails if the sheet is missing
            // or shown more than once.
            Assert.Single(phone.Tap(button).Split('\n'), line => line.StartsWith("sheet: \"Take Picture or Video?\""));
            phone.Choose(answer);
        }

        [Fact]
        public void CameraOnAnEntryStoresUploadsAndShowsTheMedia()
        {
            var user = TestDevice.NewUser();
            var phone = TestDevice.Start();
            phone.Register(user);
            phone.Add("Technique");
            phone.Type("editName", "Armbar");
            Camera(phone, "bottomToolbar.btnFour", "Picture");
            // The Media count is the sign that a capture finished; the picture becomes
            // norrotec_1.jpg and the video norrotec_2.mp4, numbered in capture order.
            phone.WaitFor("bottomToolbar.btnTwo: Button \"Media (1)\"");
            Camera(phone, "bottomToolbar.btnFour", "Video");
            phone.WaitFor("bottomToolbar.btnTwo: Button \"Media (2)\"");
            Assert.True(OnDevice("norrotec_1.jpg") && OnDevice("norrotec_2.mp4"));
            Assert.True(OnServer(user, "norrotec_1.jpg", true) && OnServer(user, "norrotec_2.mp4", true));

            var screen = phone.Tap("bottomToolbar.btnTwo");
            Assert.Contains("flowListView: FlowListView (2 rows)", screen);
            // The second tile is the video, and it shows the video's duration.
            Assert.Contains("flowListView#1: 0:30", screen);
            phone.Tap("flowListView#0");
            var grid = (Grid)phone.Find("mediaGrid");
            // The picture viewer's grid holds exactly one child, a ZoomImage, read through
            // phone.Read like all view state here.
            Assert.IsType<ZoomImage>(phone.Read(() => grid.Children.Single()));
            phone.Back();
            phone.Tap("flowListView#1");
            var video = (Rox.VideoView)phone.Find("videoView");
            // Opening the video starts playback, and leaving the page must stop it; the same
            // VideoView object is checked again after Back.
            Assert.Equal(Rox.VideoStateType.Playing, phone.Read(() => video.VideoState));
            phone.Back();
            Assert.Equal(Rox.VideoStateType.Stopped, phone.Read(() => video.VideoState));

            // Back on the new technique, which is saved and closed.
            phone.Back();
            screen = phone.WaitFor("lblTechniqueName: Label \"Armbar\"");
            Assert.Contains("lblMediaData: Label \"1 Pictures / 1 Videos\"", screen);
            // The technique stores its media IDs in capture order.
            Assert.Equal(new[] { 1, 2 }, TechniqueDataManager.Techniques.Single().Media);

            // A video that cannot be decoded is still listed, with an empty thumbnail.
            File.WriteAllText(Path.Combine(TestDevice.Home, "norrotec_2.mp4"), "damaged");
            // The media tile on the main page opens the list of all media.
            Assert.Contains("flowListView: FlowListView (2 rows)", phone.Tap("tileMedia"));
            phone.NoCrash();
        }

        [Fact]
        public void TheMediaPageSelectsSavesAndDeletes()
        {
            var user = TestDevice.NewUser();
            // The gallery sits in a Pictures folder beside the device home.
            var gallery = Path.Combine(Path.GetDirectoryName(TestDevice.Home), "Pictures", "MyBjjNotes");
            if (Directory.Exists(gallery))
                Directory.Delete(gallery, true);
            var phone = TestDevice.Start();
            phone.Register(user);
            phone.Add("Media");
            // The Add sheet's Media entry asks Picture or Video straight away, and this picture is
            // tied to no entry.
            phone.Choose("Picture");
            phone.WaitFor("lblMediaData: Label \"1 Pictures / 0 Videos\"");
            phone.Add("Technique");
            phone.Type("editName", "Armbar");
            Camera(phone, "bottomToolbar.btnFour", "Video");
            var screen = phone.Tap("bottomToolbar.btnTwo");
            // Only the technique's own video is listed on its media page, not the picture added
            // from the sheet.
            Assert.Contains("flowListView: FlowListView (1 rows)", screen);
            Assert.Contains("flowListView#0: 0:30", screen);
            phone.Back();
            phone.WaitFor("== rentazoPage");

            // The media tile shows every media; its Camera goes through the bottom bar's dispatch.
            Assert.Contains("flowListView: FlowListView (2 rows)", phone.Tap("tileMedia"));
            // On this page btnOne opens the same camera sheet, and Cancel adds nothing.
            Camera(phone, "bottomToolbar.btnOne", "Cancel");
            phone.Tap("btnSelectMedia");
            // In selection mode a tap toggles a tile: one selected shows Delete on btnThree, and
            // deselecting it blanks the label again.
            Assert.Contains("bottomToolbar.btnThree: Button \"Delete\"", phone.Tap("flowListView#0"));
            Assert.Contains("bottomToolbar.btnThree: Button \"\"", phone.Tap("flowListView#0"));
            // btnTwo toggles select-all, and btnFour shows Save only while something is selected.
            Assert.Contains("bottomToolbar.btnFour: Button \"Save\"", phone.Tap("bottomToolbar.btnTwo"));
            Assert.Contains("bottomToolbar.btnFour: Button \"\"", phone.Tap("bottomToolbar.btnTwo"));
            // Select all again and save; confirming with Ok ends selection mode, so the button
            // reads Select once more.
            phone.Tap("bottomToolbar.btnTwo");
            phone.Tap("bottomToolbar.btnFour");
            Assert.Contains("btnSelectMedia: Button \"Select\"", phone.Choose("Ok"));
            Assert.Contains("[toast] 2 items saved to Gallery", phone.Log);
            // Gallery file names carry something before norrotec_, so each name is cut at that
            // point and sorted before comparing.
            Assert.Equal(new[] { "norrotec_1.jpg", "norrotec_2.mp4" }, Directory.GetFiles(gallery).Select(file => file.Substring(file.IndexOf("norrotec_"))).OrderBy(name => name));

            phone.Tap("btnSelectMedia");
            phone.Tap("bottomToolbar.btnTwo");
            phone.Tap("bottomToolbar.btnThree");
            phone.Choose("Ok");
            phone.WaitFor("flowListView: FlowListView (0 rows)");
            Assert.Contains("[toast] Busy deleting 2 pictures/videos...", phone.Log);
            Assert.Empty(MediaDataManager.Medias);
            Assert.Empty(TechniqueDataManager.Techniques.Single().Media);
            Assert.Empty(Directory.GetFiles(TestDevice.Home, "norrotec_*"));
            // With expected false, OnServer waits until each file is gone and returns false once
            // it is absent.
            Assert.False(OnServer(user, "norrotec_1.jpg", false) || OnServer(user, "norrotec_2.mp4", false));
            phone.Back();
            // Back on the main page, the media tile reads No Media.
            phone.WaitFor("lblMediaData: Label \"No Media\"");
            phone.NoCrash();
        }
    }
}
