/*
 * Checks the home page. Its tiles show the latest entries and open their lists. The status colours
 * follow each entry's age against the week intervals in settings. Media past the storage limit is
 * offered for cleanup at start. The shop, note links, share and the theme are tested too. The
 * local Add takes each field as a value: an int answers a picker, a DateTime a date and anything
 * else is typed. It then waits for home, so tile checks see the saved entry. Colours and resources
 * are read through phone.Read.
 */
using System;
using System.IO;
using System.Linq;
using Stubs;
using Xamarin.Forms;
using Xunit;

namespace rentazo.Tests
{
    /// <summary>Home tiles, shop and links, share, theme; tile status colours and the media cleanup on home.</summary>
    public class HomeTests
    {
        /// <summary>Adds an entry from the Add sheet, answering each field (picker index, date or text); leaving the page saves it.</summary>
        static void Add(Phone phone, string kind, params (string Field, object Value)[] fields)
        {
            phone.Add(kind);
            foreach (var (field, value) in fields)
            {
                // A value that is neither int, DateTime nor string fails at the string cast.
                if (value is int index)
                    phone.Pick(field, index);
                else if (value is DateTime date)
                    phone.Date(field, date);
                else
                    phone.Type(field, (string)value);
            }
            phone.Back();
            phone.WaitFor("== rentazoPage");
        }

        static Color Colour(Phone phone, string name)
        {
            var view = (VisualElement)phone.Find(name);
            return phone.Read(() => view.BackgroundColor);
        }

        /// <summary>
        /// The lookup goes through the current application resources, so it gives the colour of the
        /// theme now in use.
        /// </summary>
        static Color Resource(Phone phone, string key) => phone.Read(() => (Color)Application.Current.Resources[key]);

        [Fact]
        public void TilesShowTheLatestEntriesAndOpenTheirLists()
        {
            var phone = TestDevice.Start();
            phone.Register(TestDevice.NewUser());
            // Kimura is three days old and Armbar is today, so the tile shows Armbar and counts
            // one technique today.
            Add(phone, "Technique", ("editName", "Kimura"), ("editDate", DateTime.Today.AddDays(-3)));
            Add(phone, "Technique", ("editName", "Armbar"));
            Add(phone, "Roll", ("editRolledWith", "Sam"));
            Add(phone, "Roll Submission", ("editSubmission", "Choke"), ("editWhoSubmitted", 1));
            Add(phone, "Roll Submission", ("editSubmission", "Kimura"));
            // This blue belt is dated yesterday. It stays on the tile until a newer belt is added
            // below.
            Add(phone, "Belt", ("editColor", 1), ("editStripe", 2), ("editDate", DateTime.Today.AddDays(-1)));
            Add(phone, "Seminar", ("editSubject", "Leg locks"));
            Add(phone, "Tournament", ("editName", "Open"));
            // Result index 0 and then 1 give the tournament tile's (1/2).
            Add(phone, "Match", ("editResult", 0));
            Add(phone, "Match", ("editResult", 1));
            Add(phone, "Training Note", ("editSubject", "Guard"));
            Add(phone, "Team", ("editName", "Gym"));
            phone.Add("Media");
            // Picture in the media sheet takes a photo through the camera.
            phone.Choose("Picture");
            var screen = phone.WaitFor("lblMediaData: Label \"1 Pictures / 0 Videos\"");
            var today = $"{DateTime.Today:M/d/yyyy}";
            foreach (var line in new[]
            {
                $"lblTechniqueDate: Label \"{today}\"", "lblTechniqueName: Label \"Armbar\"", "lblTechniquesToday: Label \"1 technique today\"",
                $"lblRollDate: Label \"{today}\"", "lblRollRolledWith: Label \"Sam (1/2)\"", "lblRollsToday: Label \"2 rolls today (1/2)\"",
                "lblBeltColor: Label \"Blue\"", "lblBeltStripe: Label \"2 stripe\"", "lblSeminarSubject: Label \"Leg locks\"",
                "lblTournamentName: Label \"Open\"", "lblTournamentResult: Label \"(1/2)\"", "lblNoteSubject: Label \"Guard\"",
                "lblTeamName: Label \"Gym\"",
            })
                Assert.Contains(line, screen);

            // A newer belt without a stripe shows none.
            Add(phone, "Belt", ("editColor", 2));
            // Purple is index 2. With no stripe picked, the stripe label directly below is empty.
            Assert.Contains("lblBeltColor: Label \"Purple\"\nlblBeltStripe: Label \"\"", phone.Screen());

            // The sync indicator is off once the files have moved.
            phone.Wait(1);
            // When idle, the grid's background equals the ButtonTextColor resource.
            Assert.Equal(Resource(phone, "ButtonTextColor"), Colour(phone, "tileGrid"));

            foreach (var (tile, button, page) in new[]
            {
                ("tileTechnique", "btnTechniques", "TechniquesPage"), ("tileRoll", "btnRolls", "RollsPage"),
                ("tileBelt", "btnBelts", "BeltsPage"), ("tileSeminar", "btnSeminars", "SeminarsPage"),
                ("tileTournament", "btnTournaments", "TournamentsPage"), ("tileNote", "btnNotes", "NotesPage"),
                ("tileTeam", "btnTeams", "TeamsPage"), ("tileMedia", "tileMedia", "MediaPage"),
            })
            {
                // Media has only a tile, so Distinct keeps it from being tapped twice.
                foreach (var target in new[] { tile, button }.Distinct())
                {
                    // The screen title is the page name followed by a space.
                    Assert.StartsWith($"== {page} ", phone.Tap(target));
                    phone.Back();
                }
            }
            Assert.StartsWith("== rentazoPage", phone.Screen());
            phone.NoCrash();
        }

        [Fact]
        public void TileStatusColoursFollowTheWeekIntervals()
        {
            var phone = TestDevice.Start();
            phone.Register(TestDevice.NewUser());
            // Defaults: techniques and rolls 1 week, seminars 12 weeks; orange from one interval, red from two.
            Add(phone, "Technique", ("editName", "Armbar"), ("editDate", DateTime.Today.AddDays(-7)));
            // Fourteen days is two roll intervals, which gives red.
            Add(phone, "Roll", ("editRolledWith", "Sam"), ("editDate", DateTime.Today.AddDays(-14)));
            // 83 days is one day short of 12 weeks (84 days), so the seminar stays green.
            Add(phone, "Seminar", ("editSubject", "Guard"), ("editDate", DateTime.Today.AddDays(-83)));
            Assert.Equal(Color.DarkOrange, Colour(phone, "lblTechniqueStatus"));
            Assert.Equal(Color.Red, Colour(phone, "lblRollStatus"));
            Assert.Equal(Color.Green, Colour(phone, "lblSeminarStatus"));

            // While signed in, btnThree opens settings. Picking index 0 for techniques sets the
            // status label to the tile's own background colour.
            phone.Tap("bottomToolbar.btnThree");
            phone.Pick("techniqueInterval", 0);
            phone.Back();
            phone.WaitFor("== rentazoPage");
            Assert.Equal(Resource(phone, "TileBackgroundColor"), Colour(phone, "lblTechniqueStatus"));
            phone.NoCrash();
        }

        [Fact]
        public void MediaOlderThanTheStorageSettingAreOfferedForCleanup()
        {
            var user = TestDevice.NewUser();
            var phone = TestDevice.Start();
            phone.Register(user);
            phone.Tap("bottomToolbar.btnThree");
            // The storage limit is set before the pictures are taken.
            phone.Pick("maxStorageWeeks", 1);
            phone.Back();
            for (var i = 0; i < 2; i++)
            {
                phone.Add("Media");
                phone.Choose("Picture");
            }
            phone.WaitFor("lblMediaData: Label \"2 Pictures / 0 Videos\"");
            // The first picture is a week old, the second six days.
            phone.Read(() =>
            {
                MediaDataManager.Medias[0].Date = DateTime.Today.AddDays(-7);
                MediaDataManager.Medias[1].Date = DateTime.Today.AddDays(-6);
                // The changed dates are uploaded, so the restarts below load them from the server.
                return SyncManager.UploadData("medias.json");
            }).Wait();
            // The first picture's file is in the device's home folder.
            var old = Path.Combine(TestDevice.Home, "norrotec_1.jpg");

            // The first restart answers Keep, which leaves both pictures and the file. The second
            // answers Delete, which leaves one picture and removes the file.
            foreach (var (answer, left) in new[] { ("Keep", 2), ("Delete", 1) })
            {
                var restarted = TestDevice.Start(newDevice: false);
                restarted.WaitFor("sheet: \"Cleanup media older than the max time setting?\"");
                restarted.Choose(answer);
                restarted.Wait(1);
                Assert.Equal(left, MediaDataManager.Medias.Count);
                Assert.Equal(answer == "Keep", File.Exists(old));
                restarted.NoCrash();
            }
            Assert.Equal("norrotec_2.jpg", MediaDataManager.Medias.Single().Source);
            // The deleted picture's object is gone from the user's folder on S3 as well, so the
            // metadata lookup throws.
            Assert.ThrowsAny<Exception>(() => S3Utils.S3Client.GetObjectMetadataAsync("mybjjnotes", user + "_files/norrotec_1.jpg").Wait());

            // The six-day-old picture is within the limit, so a third start offers no cleanup.
            var again = TestDevice.Start(newDevice: false);
            again.WaitFor("lblMediaData: Label \"1 Pictures / 0 Videos\"");
            Assert.DoesNotContain("sheet:", again.Wait(1));
            again.NoCrash();
        }

        [Fact]
        public void ShopPageAndLinksInNotesOpenTheWebAndMail()
        {
            var phone = TestDevice.Start();
            phone.Register(TestDevice.NewUser());
            // btnOne on home opens the shop. Its btnOne is blank while there is nothing to go back
            // to.
            var screen = phone.Tap("bottomToolbar.btnOne");
            Assert.Contains("Browser: WebView \"https://apparel-shop.example\"", screen);
            Assert.Contains("bottomToolbar.btnOne: Button \"\"", screen);
            var browser = (WebView)phone.Find("Browser");
            // The user follows a link inside the shop's page.
            phone.Read(() => browser.Source = "https://apparel-shop.example/belts");
            phone.WaitFor("bottomToolbar.btnOne: Button \"Back\"");
            phone.Tap("bottomToolbar.btnOne");
            phone.WaitFor("Browser: WebView \"https://apparel-shop.example\"");
            // btnTwo goes forward again to the belts page. btnThree then opens the current address
            // outside the app.
            phone.Tap("bottomToolbar.btnTwo");
            phone.WaitFor("Browser: WebView \"https://apparel-shop.example/belts\"");
            phone.Tap("bottomToolbar.btnThree");
            Assert.Contains("[open] https://apparel-shop.example/belts", phone.Log);
            phone.Back();

            phone.Add("Training Note");
            phone.Type("editSubject", "Links");
            // The final period is not part of the link, and opening it turns http into https.
            phone.Type("editNotes", "Videos at http://bjj.example/guard.");
            phone.Back();
            phone.WaitFor("== rentazoPage");
            screen = phone.Tap("tileNote");
            phone.Tap(screen.Split('\n').Single(line => line.StartsWith("listView#") && line.EndsWith("| Links")).Split(':')[0]);
            phone.WaitFor("hyperLink.lblLink: Label \" Tap to follow link: http://bjj.example/guard\"");
            phone.Tap("hyperLink.lblLink");
            phone.WaitFor("Browser: WebView \"https://bjj.example/guard\"");
            phone.Back();

            // The tap starts edit mode so the notes can be typed again. Back then saves the
            // change.
            phone.Tap("editSubject");
            phone.Type("editNotes", "Ask coach@gym.example");
            phone.Back();
            phone.WaitFor("hyperLink.lblLink: Label \" Tap to follow link: coach@gym.example\"");
            // An e-mail address opens as a mailto address, and the app stays on the note page.
            Assert.StartsWith("== AddEditNotePage", phone.Tap("hyperLink.lblLink"));
            Assert.Contains("[open] mailto:coach@gym.example", phone.Log);
            phone.NoCrash();
        }

        [Fact]
        public void ShareSendsTheAppThroughTheChooser()
        {
            var phone = TestDevice.Start();
            // btnFour on home shares even while signed out.
            phone.Tap("bottomToolbar.btnFour");
            Assert.Contains("[share] Share My Bjj Notes: Look at this cool app I found:\nhttps://www.grappling-journal.example/app/", phone.Log);
            phone.NoCrash();
        }

        [Fact]
        public void TheDeviceThemeGivesItsColours()
        {
            var phone = TestDevice.Start();
            phone.Register(TestDevice.NewUser());
            // finally restores the light theme even when a check fails.
            try
            {
                var seen = new System.Collections.Generic.List<Color>();
                foreach (var theme in new[] { "dark", "light" })
                {
                    Assert.StartsWith("== rentazoPage", phone.Theme(theme));
                    // New theme dictionaries supply the colours each theme should give.
                    var colours = phone.Read(() => theme == "dark" ? (ResourceDictionary)new DarkTheme() : new LightTheme());
                    var page = phone.TopPage;
                    phone.Read(() =>
                    {
                        var bar = (NavigationPage)Application.Current.MainPage;
                        Assert.Equal(colours["PageBackgroundColor"], Application.Current.Resources["PageBackgroundColor"]);
                        Assert.Equal(colours["PageBackgroundColor"], page.BackgroundColor);
                        Assert.Equal(colours["NavigationBarColor"], bar.BarBackgroundColor);
                        Assert.Equal(colours["ButtonTextColor"], bar.BarTextColor);
                        // Read needs a value to return, so 0 is returned after the checks.
                        return 0;
                    });
                    seen.Add((Color)colours["PageBackgroundColor"]);
                }
                Assert.NotEqual(seen[0], seen[1]);

                // Once the replaced pages are collected, Share and the camera still answer.
                GC.Collect();
                GC.WaitForPendingFinalizers();
                // Both buttons are used after the collection to show that they still answer.
                phone.Tap("bottomToolbar.btnFour");
                phone.Add("Media");
                phone.Choose("Picture");
                Assert.Contains(phone.Log, line => line.StartsWith("[share]"));
                Assert.Contains(phone.Log, line => line.StartsWith("[camera]"));
            }
            finally
            {
                phone.Theme("light");
            }
            phone.NoCrash();
        }
    }
}
