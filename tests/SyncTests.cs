/*
 * Runs simulated phones end to end and calls the data managers directly inside phone.Read,
 * checking both sync to S3 and the list rules the screens depend on. The first test checks four
 * things: a saved technique is stored encrypted, it comes back with its picture on a new phone,
 * and a server file that cannot be read is never overwritten. The other tests call the technique,
 * tournament, match and media managers directly. They check sort order, filtering, wrap-around, ID
 * assignment, parent and child links, and which active entry new media attach to.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using rentazo.DataManager;
using Xunit;

namespace rentazo.Tests
{
    /// <summary>Sync, and the data rules the app rests on.</summary>
    public class SyncTests
    {
        [Fact]
        public void SavedEntriesAndMediaAreEncryptedOnS3AndComeBackOnANewDevice()
        {
            var user = TestDevice.NewUser();
            var phone = TestDevice.Start();
            phone.Register(user);
            phone.Add("Technique");
            phone.Type("editName", "Armbar");
            phone.Tap("bottomToolbar.btnFour");
            phone.Choose("Picture");
            phone.WaitFor("Media (1)");
            phone.Back();
            phone.WaitFor("lblTechniqueName: Label \"Armbar\"");
            phone.WaitFor("lblMediaData: Label \"1 Pictures / 0 Videos\"");
            // Gives the upload a second to finish before the server is read.
            phone.Wait(1);

            // The raw bytes on S3 never contain the name, while ServerText yields text that does.
            Assert.DoesNotContain("Armbar", Encoding.UTF8.GetString(TestDevice.ServerFile(user, "techniques.json")));
            Assert.Contains("Armbar", TestDevice.ServerText(user, "techniques.json"));

            // A newly started phone shows no techniques until it logs in.
            var fresh = TestDevice.Start();
            Assert.Contains("lblTechniqueName: Label \"No Techniques\"", fresh.Screen());
            fresh.Login(user);
            fresh.WaitFor("lblTechniqueName: Label \"Armbar\"");
            fresh.WaitFor("lblMediaData: Label \"1 Pictures / 0 Videos\"");
            var media = MediaDataManager.Medias.Single();
            // The restored technique points to the restored media by ID.
            Assert.Equal(TechniqueDataManager.Techniques.Single().Media, new[] { media.ID }.ToList());
            // The media file can arrive after the entries, so this polls up to about 5 s.
            for (var i = 0; i < 50 && !File.Exists(Path.Combine(TestDevice.Home, media.Source)); i++)
                System.Threading.Thread.Sleep(100);
            Assert.True(File.Exists(Path.Combine(TestDevice.Home, media.Source)));
            fresh.NoCrash();

            // A data file that cannot be read is not counted as downloaded, so no save replaces it.
            S3Utils.S3Client.PutObjectAsync(new Amazon.S3.Model.PutObjectRequest { BucketName = "mybjjnotes", Key = user + "_files/rolls.json", ContentBody = "damaged" }).Wait();
            var damaged = TestDevice.Start();
            damaged.Tap("bottomToolbar.btnThree");
            damaged.Type("userName", user);
            damaged.Type("password", "secret");
            damaged.Tap("btnLogin");
            damaged.WaitFor("lblMediaData: Label \"1 Pictures / 0 Videos\"");
            damaged.Add("Roll");
            damaged.Type("editRolledWith", "Sam");
            damaged.Back();
            damaged.Wait(1);
            // Even after a roll is added and saved, the server file still holds the damaged text.
            Assert.Equal("damaged", Encoding.UTF8.GetString(TestDevice.ServerFile(user, "rolls.json")));
            damaged.NoCrash();
        }

        [Fact]
        public void ListsFilterSortTakeTheLatestAndWrap()
        {
            var phone = TestDevice.Start();
            phone.Register(TestDevice.NewUser());
            phone.Read(() =>
            {
                // Two entries share today's date and one is from the day before; they are added
                // out of order.
                var day = DateTime.Today;
                var older = new Technique { ID = 1, Date = day.AddDays(-1), Name = "Kimura" };
                var sameDayLow = new Technique { ID = 2, Date = day, Name = "Armbar", Notes = "from guard" };
                var sameDayHigh = new Technique { ID = 3, Date = day, Name = "Triangle" };
                foreach (var technique in new[] { sameDayLow, older, sameDayHigh })
                    TechniqueDataManager.AddTechnique(technique);
                // A new technique's ID is one past the highest ID, here 3 + 1 = 4.
                Assert.Equal(4, TechniqueDataManager.GetNewTechnique().ID);

                // Sorted by date ascending and, on the same date, higher ID first, so the latest
                // technique is the last item, ID 2.
                Assert.Equal(new[] { older, sameDayHigh, sameDayLow }, TechniqueDataManager.GetTechniques());
                Assert.Same(sameDayLow, TechniqueDataManager.GetLatestTechnique());
                // GetNext wraps around: forward from the last item gives the first, and backward
                // from the first gives the last.
                Assert.Same(older, TechniqueDataManager.GetNext(sameDayLow, true));
                Assert.Same(sameDayLow, TechniqueDataManager.GetNext(older, false));

                // The filter ignores case and matches notes too, since "GUARD" finds "from guard".
                TechniqueDataManager.searchFilter = "GUARD";
                Assert.Equal(new[] { sameDayLow }, TechniqueDataManager.GetTechniques());
                // Resetting through MediaDataManager also clears the technique filter, so all 3
                // come back.
                MediaDataManager.ResetActiveObjectsAndFilters();
                Assert.Equal(3, TechniqueDataManager.GetTechniques().Count);
                return 0;
            });
            phone.NoCrash();
        }

        [Fact]
        public void SavesWaitForTheDownloadsAndChildListsFollowTheirParent()
        {
            var phone = TestDevice.Start();
            phone.Read(() =>
            {
                // Signed out, nothing is downloaded yet: the add is dropped.
                TechniqueDataManager.AddTechnique(new Technique { ID = 1 });
                Assert.Empty(TechniqueDataManager.Techniques);
                return 0;
            });
            phone.Register(TestDevice.NewUser());
            phone.Read(() =>
            {
                // Matches added while a tournament is active are linked to it, and GetListItems
                // returns only that tournament's matches.
                var tournament = TournamentDataManager.GetNewTournament();
                TournamentDataManager.AddTournament(tournament);
                var other = TournamentDataManager.GetNewTournament();
                TournamentDataManager.AddTournament(other);
                MediaDataManager.SetActiveTournament(tournament);
                var win = MatchDataManager.GetNewMatch();
                win.Result = "Win";
                MatchDataManager.AddListItem(win);
                MediaDataManager.SetActiveTournament(other);
                var loss = MatchDataManager.GetNewMatch();
                MatchDataManager.AddListItem(loss);
                Assert.Equal(new[] { loss }, MatchDataManager.GetListItems());
                MediaDataManager.SetActiveTournament(tournament);
                Assert.Equal(new[] { win }, MatchDataManager.GetListItems());
                Assert.Equal(new[] { win.ID }, tournament.Match);

                // Deleting a match removes its ID from its tournament, and deleting a tournament
                // removes its matches, leaving none here.
                MatchDataManager.DeleteListItem(win);
                Assert.Empty(tournament.Match);
                TournamentDataManager.DeleteTournament(other);
                Assert.Empty(MatchDataManager.ListItems);
                return 0;
            });
            phone.NoCrash();
        }

        [Fact]
        public void MediaBelongToTheActiveEntry()
        {
            var phone = TestDevice.Start();
            phone.Register(TestDevice.NewUser());
            phone.Read(() =>
            {
                var team = new Team { ID = 1 };
                // A member added while the team is active joins the team's list.
                DataManager.TeamDataManager.AddListItem(team);
                var member = new TeamMember { ID = 1 };
                MediaDataManager.SetActiveTeam(team);
                DataManager.TeamMemberDataManager.AddTeamMember(member);
                Assert.Equal(new[] { 1 }, team.TeamMember);

                // With the member active, new media attach to the member and not to the team.
                MediaDataManager.SetActiveTeamMember(member);
                var picture = MediaDataManager.GetNewMedia();
                picture.Source = "norrotec_1.jpg";
                // A real file under the media's Source lets the test check that the delete removes
                // it.
                File.WriteAllText(Path.Combine(TestDevice.Home, picture.Source), "jpg");
                MediaDataManager.AddMedia(picture);
                Assert.Equal(new[] { picture.ID }, member.Media);
                Assert.Empty(team.Media);
                Assert.Equal(new[] { picture.ID }, MediaDataManager.GetMediaIDs());

                // With no member active, the team is still the active entry, and it has no media.
                MediaDataManager.SetActiveTeamMember(null);
                Assert.Empty(MediaDataManager.GetMediaIDs());
                MediaDataManager.ResetActiveObjects();
                // With no active entry, every media is listed.
                Assert.Equal(new[] { picture.ID }, MediaDataManager.GetMediaIDs());

                MediaDataManager.DeleteMedia(picture);
                Assert.Empty(member.Media);
                // Looking up a deleted ID gives back a media whose ID is 0.
                Assert.Equal(0, MediaDataManager.GetMedia(picture.ID).ID);
                Assert.False(File.Exists(Path.Combine(TestDevice.Home, picture.Source)));
                return 0;
            });
            phone.NoCrash();
        }
    }
}
