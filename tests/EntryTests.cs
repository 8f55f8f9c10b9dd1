/*
 * Drives a simulated phone with launcher commands such as tap, type, pick, date and back, and
 * checks the returned screen text, the static data managers and the user's files on the server.
 * The helpers build on each other. SignedIn gives a phone with a newly registered user. Add opens
 * the home page's Add sheet and leaves with back, which saves. Edit wraps a change between the tap
 * that starts edit mode and Done. Delete confirms with Ok. Row builds the expected list line dated
 * today, so entries added without a date must show today. Uploads finish later, so Uploaded polls
 * the server file.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using rentazo.DataManager;
using Stubs;
using Xunit;

namespace rentazo.Tests
{
    /// <summary>The entries through their edit pages, quick adds and list pages.</summary>
    public class EntryTests
    {
        /// <summary>
        /// The user name comes back so the test can read that user's files on the server.
        /// </summary>
        static Phone SignedIn(out string user)
        {
            var phone = TestDevice.Start();
            user = TestDevice.NewUser();
            phone.Register(user);
            return phone;
        }

        /// <summary>Launcher commands, each of which the phone must take; returns the last screen.</summary>
        static string Do(Phone phone, params string[] steps)
        {
            // Starting from the current screen means that a call with no steps returns the screen
            // unchanged.
            var screen = phone.Screen();
            foreach (var step in steps)
            {
                screen = phone.Run(step);
                // A screen that begins with ! marks a command the phone did not take; the message
                // carries the step and that screen.
                Assert.False(screen.StartsWith("!"), step + ": " + screen);
            }
            return screen;
        }

        /// <summary>Answers the home page's Add sheet, runs the steps on the new entry's page and leaves it
        /// with back (a new entry is saved on leaving); returns the new entry's page as it was left.</summary>
        static string Add(Phone phone, string kind, params string[] steps)
        {
            phone.Add(kind);
            // The screen is kept before Back, so callers check the entry's own page and not the
            // page they land on after leaving it.
            var screen = Do(phone, steps);
            phone.Back();
            return screen;
        }

        /// <summary>On an entry's page: a tap on the field enters edit mode (Done), the steps change it, Done saves.</summary>
        static string Edit(Phone phone, string field, params string[] steps)
        {
            // [Done] shows in the toolbar only in edit mode: it must appear after the tap and be
            // gone once Done is tapped.
            Assert.Contains("[Done]", Do(phone, "tap " + field));
            Do(phone, steps);
            var screen = phone.Tap("Done");
            Assert.DoesNotContain("[Done]", screen);
            return screen;
        }

        /// <summary>Types the notes in the notes editor, whose Done goes back to the entry's page.</summary>
        static string Notes(Phone phone, string text) => Do(phone, "tap editNotes", "type editNotes " + text, "tap Done");

        /// <summary>Delete on an entry's page, confirmed with Ok.</summary>
        static string Delete(Phone phone, string button = "bottomToolbar.btnOne")
        {
            // The default is btnOne; a team member's page keeps delete on btnThree, because its
            // btnOne and btnTwo open its attendances and belt promotions.
            Assert.Contains("sheet: \"Delete", phone.Tap(button));
            return phone.Choose("Ok");
        }

        /// <summary>
        /// For Armbar at index 0 on 5 January 2026 this gives "listView#0: 1/5/2026 | Armbar".
        /// </summary>
        static string Row(int index, string text) => $"listView#{index}: {DateTime.Today:M/d/yyyy} | {text}";

        const string NoRows = "listView: ListView (0 rows)";

        /// <summary>Waits (up to 10 s) until the user's file on S3 holds the text (or, with holds false, no longer does).</summary>
        static void Uploaded(string user, string file, string text, bool holds = true)
        {
            // This is 50 tries 200 ms apart, and it stops early once the file matches. The assert
            // after the loop reports the state read last.
            for (var i = 0; i < 50 && TestDevice.ServerText(user, file).Contains(text) != holds; i++)
                Thread.Sleep(200);
            Assert.Equal(holds, TestDevice.ServerText(user, file).Contains(text));
        }

        [Fact]
        public void TechniqueIsAddedListedEditedAndDeleted()
        {
            var phone = SignedIn(out var user);
            Add(phone, "Technique", "type editName Armbar");
            phone.WaitFor("lblTechniqueName: Label \"Armbar\"");
            // No date was typed, so the row carries today's date.
            Assert.Contains(Row(0, "Armbar"), phone.Tap("btnTechniques"));
            phone.Tap("listView#0");
            Assert.Contains("editName: Entry \"Kimura\"", Edit(phone, "editName", "type editName Kimura"));
            // The edit reaches the data manager before it reaches the server file, which is only
            // awaited after.
            Assert.Equal("Kimura", TechniqueDataManager.Techniques.Single().Name);
            Uploaded(user, "techniques.json", "Kimura");
            // Deleting the only technique leaves its list empty, and the server file must lose the
            // name as well.
            Assert.Contains(NoRows, Delete(phone));
            Assert.Empty(TechniqueDataManager.Techniques);
            Uploaded(user, "techniques.json", "Kimura", false);
            phone.NoCrash();
        }

        [Fact]
        public void RollAndItsSubmissionAreAddedListedEditedAndDeleted()
        {
            var phone = SignedIn(out var user);
            Add(phone, "Roll", "type editRolledWith Alex");
            // Roll index 0 is the roll just added. Who-submitted index 1 later shows as Opponent
            // in the row.
            Add(phone, "Roll Submission", "pick editRoll 0", "type editSubmission Armbar", "pick editWhoSubmitted 1");
            // The parent roll keeps its children as a list of their IDs.
            Assert.Equal(new[] { RollSubmissionDataManager.RollSubmissions.Single().ID }, RollDataManager.Rolls.Single().RollSubmission);
            Assert.Contains(Row(0, "Alex"), phone.Tap("btnRolls"));
            phone.Tap("listView#0");
            // Editing the roll leaves its link intact: its third button still counts one
            // submission.
            Assert.Contains("bottomToolbar.btnThree: Button \"Submissions (1)\"", Edit(phone, "editRolledWith", "type editRolledWith Sam"));
            Uploaded(user, "rolls.json", "Sam");
            Assert.Contains(Row(0, "Armbar | Opponent"), phone.Tap("bottomToolbar.btnThree"));
            phone.Tap("listView#0");
            Assert.Contains(NoRows, Delete(phone));
            Assert.Empty(RollSubmissionDataManager.RollSubmissions);
            // Deleting a submission also takes its ID out of the parent roll, and the count on the
            // roll's page drops to 0.
            Assert.Empty(RollDataManager.Rolls.Single().RollSubmission);
            Assert.Contains("Submissions (0)", phone.Back());
            phone.NoCrash();
        }

        [Fact]
        public void BeltStartsWhiteAndIsListedEditedAndDeleted()
        {
            var phone = SignedIn(out var user);
            // The color picker already reads White before anything is picked; only the stripe is
            // set, to 2.
            Assert.Contains("editColor: Picker \"White\"", Add(phone, "Belt", "pick editStripe 2"));
            phone.WaitFor("lblBeltColor: Label \"White\"");
            Assert.Contains("lblBeltStripe: Label \"2 stripe\"", phone.Screen());
            Assert.Contains(Row(0, "White | 2"), phone.Tap("btnBelts"));
            phone.Tap("listView#0");
            // Index 1 of the color picker is Blue, as the data check below shows.
            Edit(phone, "editColor", "pick editColor 1");
            Assert.Equal("Blue", BeltDataManager.ListItems.Single().Color);
            Uploaded(user, "belts.json", "Blue");
            Assert.Contains(NoRows, Delete(phone));
            Assert.Empty(BeltDataManager.ListItems);
            phone.NoCrash();
        }

        [Fact]
        public void SeminarIsAddedListedEditedAndDeleted()
        {
            var phone = SignedIn(out var user);
            Add(phone, "Seminar", "type editSubject Leg locks");
            phone.WaitFor("lblSeminarSubject: Label \"Leg locks\"");
            Assert.Contains(Row(0, "Leg locks"), phone.Tap("btnSeminars"));
            phone.Tap("listView#0");
            Edit(phone, "editSubject", "type editSubject Guard passing");
            Assert.Equal("Guard passing", SeminarDataManager.Seminars.Single().Subject);
            Uploaded(user, "seminars.json", "Guard passing");
            Assert.Contains(NoRows, Delete(phone));
            Assert.Empty(SeminarDataManager.Seminars);
            phone.NoCrash();
        }

        [Fact]
        public void TournamentAndItsMatchAreAddedListedEditedAndDeleted()
        {
            var phone = SignedIn(out var user);
            Add(phone, "Tournament", "type editName Worlds", "type editResult Gold");
            // Tournament index 0 is Worlds. Result index 0 shows as Win and index 1 as Loss.
            Add(phone, "Match", "pick editTournament 0", "pick editResult 0");
            Assert.Equal(new[] { MatchDataManager.ListItems.Single().ID }, TournamentDataManager.Tournaments.Single().Match);
            Assert.Contains(Row(0, "Worlds | Gold"), phone.Tap("btnTournaments"));
            phone.Tap("listView#0");
            // The tournament page's third button opens the list of its matches.
            Assert.Contains(Row(0, "Win"), phone.Tap("bottomToolbar.btnThree"));
            phone.Tap("listView#0");
            Edit(phone, "editResult", "pick editResult 1");
            Assert.Equal("Loss", MatchDataManager.ListItems.Single().Result);
            Uploaded(user, "matches.json", "Loss");
            // Back from the match shows its list already updated. One more back shows the
            // tournament still counting one match.
            Assert.Contains(Row(0, "Loss"), phone.Back());
            Assert.Contains("Matches (1)", phone.Back());
            Assert.Contains(NoRows, Delete(phone));
            Assert.Empty(TournamentDataManager.Tournaments);
            // Deleting the tournament also removes its match.
            Assert.Empty(MatchDataManager.ListItems);
            phone.NoCrash();
        }

        [Fact]
        public void TrainingNoteIsAddedListedEditedInTheNotesEditorAndDeleted()
        {
            var phone = SignedIn(out var user);
            Add(phone, "Training Note", "type editSubject Drills");
            phone.WaitFor("lblNoteSubject: Label \"Drills\"");
            // A new user keeps the demo note, which is older.
            Assert.Contains(Row(1, "Drills"), phone.Tap("btnNotes"));
            phone.Tap("listView#1");
            // The notes field opens a separate NotesEditor page. Its Done returns to the note's
            // page, which is out of edit mode.
            Assert.Contains("== NotesEditor", Do(phone, "tap editNotes"));
            var screen = Do(phone, "type editNotes Hip escapes", "tap Done");
            Assert.Contains("editNotes: Editor \"Hip escapes\"", screen);
            Assert.DoesNotContain("[Done]", screen);
            Assert.Equal("Hip escapes", NoteDataManager.Notes.Single(note => note.Subject == "Drills").Notes);
            Uploaded(user, "notes.json", "Hip escapes");
            // The list still holds the demo note, so it is not empty after the delete; only Drills
            // must be gone.
            Assert.DoesNotContain("Drills", Delete(phone));
            Assert.DoesNotContain(NoteDataManager.Notes, note => note.Subject == "Drills");
            Uploaded(user, "notes.json", "Drills", false);
            phone.NoCrash();
        }

        [Fact]
        public void TeamAndItsMemberAreAddedListedEditedAndDeleted()
        {
            var phone = SignedIn(out var user);
            Add(phone, "Team", "type editName Lions");
            Add(phone, "Team Member", "pick editTeam 0", "type editFirstName Ana", "type editLastName Silva");
            // The team lists the new member's ID, the same way a roll lists its submissions.
            Assert.Equal(new[] { TeamMemberDataManager.ListItems.Single().ID }, TeamDataManager.ListItems.Single().TeamMember);
            phone.WaitFor("lblTeamName: Label \"Lions\"");
            Assert.Contains(Row(0, "Lions"), phone.Tap("btnTeams"));
            phone.Tap("listView#0");
            Assert.Contains("Members (1)", Edit(phone, "editName", "type editName Tigers"));
            Uploaded(user, "teams.json", "Tigers");
            // The team page's third button opens its members, listed by first and last name.
            Assert.Contains(Row(0, "Ana | Silva"), phone.Tap("bottomToolbar.btnThree"));
            phone.Tap("listView#0");
            Assert.Contains(NoRows, Delete(phone, "bottomToolbar.btnThree"));
            Assert.Empty(TeamMemberDataManager.ListItems);
            Assert.Empty(TeamDataManager.ListItems.Single().TeamMember);
            Assert.Contains("Members (0)", phone.Back());
            phone.NoCrash();
        }

        [Fact]
        public void AttendanceAndBeltPromotionOfAMemberAreAddedListedEditedAndDeleted()
        {
            var phone = SignedIn(out var user);
            Add(phone, "Team", "type editName Lions");
            Add(phone, "Team Member", "type editFirstName Ana", "type editLastName Silva");
            // Done in the notes editor ends the new entry's edit mode, which saves and closes its page.
            foreach (var (kind, notes) in new[] { ("Attendance", "Open mat"), ("Belt Promotion", "Blue belt") })
            {
                phone.Add(kind);
                // With a team member present, index 0 picks the member just added.
                Do(phone, "pick editTeamMember 0");
                Notes(phone, notes);
                // Seeing home again confirms that the Done in the notes editor saved the entry and
                // closed its page.
                phone.WaitFor("== rentazoPage");
            }
            // The member is read once here. The checks at the end read the same object after the
            // deletes.
            var member = TeamMemberDataManager.ListItems.Single();
            Assert.Equal(new[] { AttendanceDataManager.ListItems.Single().ID }, member.Attendance);
            Assert.Equal(new[] { BeltPromotionDataManager.ListItems.Single().ID }, member.BeltPromotion);
            // The path runs from the teams list to the team, then to its members and then to the
            // member's page.
            Do(phone, "tap btnTeams", "tap listView#0", "tap bottomToolbar.btnThree", "tap listView#0");
            Assert.Contains(Row(0, "Open mat"), phone.Tap("bottomToolbar.btnOne"));
            phone.Tap("listView#0");
            // The date command sets the field. The saved value is compared by date only, and the
            // server file must hold it as 2026-01-05.
            Edit(phone, "editDate", "date editDate 2026-01-05");
            Assert.Equal(new DateTime(2026, 1, 5), AttendanceDataManager.ListItems.Single().Date.Date);
            Uploaded(user, "attendances.json", "2026-01-05");
            Assert.Contains(NoRows, Delete(phone));
            // After the deletion the member's attendance button counts 0.
            Assert.Contains("bottomToolbar.btnOne: Button \"Attend (0)\"", phone.Back());
            Assert.Contains(Row(0, "Blue belt"), phone.Tap("bottomToolbar.btnTwo"));
            phone.Tap("listView#0");
            Assert.Contains(NoRows, Delete(phone));
            Assert.Empty(AttendanceDataManager.ListItems);
            Assert.Empty(BeltPromotionDataManager.ListItems);
            // Both deletions must also clear the IDs held by the member.
            Assert.Empty(member.Attendance.Concat(member.BeltPromotion));
            phone.NoCrash();
        }

        [Fact]
        public void CancelDropsANewEntryAndAnEntryIsKeptUntilItsDeleteIsConfirmed()
        {
            var phone = SignedIn(out _);
            phone.Add("Technique");
            // Cancel on a new entry's page drops it, so the technique tile keeps its empty text.
            Do(phone, "type editName Armbar", "tap Cancel");
            Assert.Contains("lblTechniqueName: Label \"No Techniques\"", phone.Screen());
            Assert.Empty(TechniqueDataManager.Techniques);

            Add(phone, "Technique", "type editName Armbar");
            Do(phone, "tap btnTechniques", "tap listView#0", "tap bottomToolbar.btnOne");
            // Cancel on the delete sheet keeps the technique and stays on its page.
            Assert.Contains("== AddEditTechniquePage", phone.Choose("Cancel"));
            // Leaving in edit mode without Done saves as well.
            Do(phone, "tap editName", "type editName Kimura");
            Assert.Contains(Row(0, "Kimura"), phone.Back());
            Assert.Equal("Kimura", TechniqueDataManager.Techniques.Single().Name);
            phone.NoCrash();
        }

        [Fact]
        public void SwipesSaveTheEditThenPageThroughTheEntriesAndWrap()
        {
            var phone = SignedIn(out _);
            // Armbar is dated 1 January and Kimura 2 January. Armbar, the older one, is row 0.
            Add(phone, "Technique", "type editName Armbar", "date editDate 2026-01-01");
            Add(phone, "Technique", "type editName Kimura", "date editDate 2026-01-02");
            Do(phone, "tap btnTechniques", "tap listView#0");
            // From Armbar, left gives Kimura and left again wraps to Armbar; right from Armbar
            // wraps back to Kimura.
            Assert.Contains("editName: Entry \"Kimura\"", phone.Swipe("left"));
            Assert.Contains("editName: Entry \"Armbar\"", phone.Swipe("left"));
            Assert.Contains("editName: Entry \"Kimura\"", phone.Swipe("right"));
            Do(phone, "tap editName", "type editName Triangle");
            // The swipe saves the rename made in edit mode. Right from Triangle wraps to Armbar.
            Assert.Contains("editName: Entry \"Armbar\"", phone.Swipe("right"));
            Assert.Equal(new[] { "Armbar", "Triangle" }, TechniqueDataManager.Techniques.Select(t => t.Name).OrderBy(n => n));
            phone.NoCrash();
        }

        [Fact]
        public void QuickAddWithNothingToPickStaysInEditModeAndSavesNothing()
        {
            var phone = SignedIn(out _);
            // Each of these kinds needs a parent, and the new user has none to pick.
            foreach (var kind in new[] { "Match", "Attendance", "Belt Promotion", "Roll Submission", "Team Member" })
            {
                phone.Add(kind);
                // Done in the notes editor leaves edit mode, which a quick add refuses without a parent.
                var screen = Notes(phone, "Open mat");
                Assert.Contains("== QuickAdd", screen);
                Assert.Contains("editNotes: Editor \"Open mat\"", screen);
                // The App's isEditMode flag is read directly; the kind is the failure message.
                Assert.True(phone.Read(() => ((App)Xamarin.Forms.Application.Current).isEditMode), kind);
                // Back from the refused quick add leaves without saving, so every count below
                // stays at 0.
                phone.Back();
            }
            // Matches, attendances, belt promotions, roll submissions, team members.
            Assert.Equal(new[] { 0, 0, 0, 0, 0 }, new[] { MatchDataManager.ListItems.Count, AttendanceDataManager.ListItems.Count,
                BeltPromotionDataManager.ListItems.Count, RollSubmissionDataManager.RollSubmissions.Count, TeamMemberDataManager.ListItems.Count });
            phone.NoCrash();
        }

        [Fact]
        public void ListPageAddsSearchesAndDeletesTheSelectedEntries()
        {
            var phone = SignedIn(out var user);
            phone.Tap("btnTechniques");
            foreach (var name in new[] { "Armbar", "Kimura", "Straight armlock" })
            {
                // On the technique list, btnTwo opens a new technique; the back after it saves.
                Do(phone, "tap bottomToolbar.btnTwo", "type editName " + name);
                phone.Back();
            }
            // ARM matches Armbar and Straight armlock regardless of case, which gives 2 rows; an
            // empty search brings back all 3.
            var screen = phone.Type("searchBar", "ARM");
            Assert.Contains("(2 rows)", screen);
            Assert.DoesNotContain("Kimura", screen);
            Assert.Contains("(3 rows)", phone.Type("searchBar", ""));

            // Select switches the list into selection mode, with Cancel in the toolbar, Mark All
            // on btnOne and Delete on btnThree.
            screen = phone.Tap("Select");
            Assert.Contains("[Cancel]", screen);
            Assert.Contains("bottomToolbar.btnOne: Button \"Mark All\"", screen);
            Assert.Contains("bottomToolbar.btnThree: Button \"Delete\"", screen);
            // Mark All toggles: the first tap marks all 3 rows and the second clears them.
            Assert.Equal(3, Marks(phone.Tap("bottomToolbar.btnOne")));
            Assert.Equal(0, Marks(phone.Tap("bottomToolbar.btnOne")));
            // The rows are found by their text, so the test does not depend on the list's order.
            phone.Tap(RowOf(phone.Screen(), "Kimura"));
            screen = phone.Tap(RowOf(phone.Screen(), "Armbar"));
            Assert.Equal(2, Marks(screen));
            Assert.Contains("sheet: \"Delete selected techniques?\"", phone.Tap("bottomToolbar.btnThree"));
            // Cancel on the confirmation deletes nothing.
            Assert.Contains("(3 rows)", phone.Choose("Cancel"));
            phone.Tap("bottomToolbar.btnThree");
            // Ok deletes the two marked rows and ends selection mode, so Select returns and btnOne
            // is blank.
            screen = phone.Choose("Ok");
            Assert.Contains(Row(0, "Straight armlock"), screen);
            Assert.Contains("(1 rows)", screen);
            Assert.Contains("[Select]", screen);
            Assert.Contains("bottomToolbar.btnOne: Button \"\"", screen);
            Assert.Equal("Straight armlock", TechniqueDataManager.Techniques.Single().Name);
            Uploaded(user, "techniques.json", "Kimura", false);

            // Leaving the list ends its search: the home tile counts all of today's techniques.
            phone.Type("searchBar", "Kimura");
            phone.Back();
            Add(phone, "Technique", "type editName Triangle");
            // Straight armlock and Triangle are both dated today, so the tile counts 2; the Kimura
            // filter is no longer applied.
            Assert.Contains("lblTechniquesToday: Label \"2 techniques today\"", phone.WaitFor("== rentazoPage"));
            phone.NoCrash();
        }

        /// <summary>
        /// A marked row is a list line ending in "| ✓".
        /// </summary>
        static int Marks(string screen) => screen.Split('\n').Count(line => line.StartsWith("listView#") && line.EndsWith("| ✓"));

        /// <summary>The list row showing the text, as the screen names it.</summary>
        static string RowOf(string screen, string text) =>
            screen.Split('\n').First(line => line.StartsWith("listView#") && line.Contains(text)).Split(':')[0];

        [Fact]
        public void ChildListsShowTheChildrenOfTheirParentOnly()
        {
            var phone = SignedIn(out _);
            // Each call uses its own parent kind. The child steps make the two children tell apart
            // in their rows.
            Children(phone, "Roll", "editRolledWith", "btnRolls", "Roll Submission", "editRoll",
                new[] { "type editSubmission Armbar", "type editSubmission Kimura" }, new[] { "Armbar | Self", "Kimura | Self" });
            Children(phone, "Tournament", "editName", "btnTournaments", "Match", "editTournament",
                new[] { "pick editResult 0", "pick editResult 1" }, new[] { "| Win", "| Loss" });
            Children(phone, "Team", "editName", "btnTeams", "Team Member", "editTeam",
                new[] { "type editFirstName Ana", "type editFirstName Bia" }, new[] { "| Ana", "| Bia" });
            phone.NoCrash();
        }

        /// <summary>
        /// Adds parents P0 and P1 of the kind (P0 listed first), a child of P1 through the quick add
        /// and one of P0 from P0's child list (its page's third button); each list shows its own child.
        /// </summary>
        static void Children(Phone phone, string parent, string nameField, string listButton, string child, string picker,
            string[] childSteps, string[] childRows)
        {
            // P0 is dated 1 January and P1 2 January, which lists P0 first.
            for (var i = 0; i < 2; i++)
                Add(phone, parent, $"type {nameField} P{i}", $"date editDate 2026-01-0{i + 1}");
            // Picker index 1 is P1, so this child belongs to P1.
            Add(phone, child, $"pick {picker} 1", childSteps[1]);
            // P0's child list starts empty: P1's child must not show there.
            Assert.Contains(NoRows, Do(phone, "tap " + listButton, "tap listView#0", "tap bottomToolbar.btnThree"));
            // Added from P0's child list, the child needs no picker step; back saves it into that
            // list.
            Do(phone, "tap bottomToolbar.btnTwo", childSteps[0]);
            var screen = phone.Back();
            Assert.Contains("(1 rows)", screen);
            Assert.Contains(childRows[0], screen);
            // Two backs return to the parent list. P1 at row 1 must show only its own child.
            screen = Do(phone, "back", "back", "tap listView#1", "tap bottomToolbar.btnThree");
            Assert.Contains("(1 rows)", screen);
            Assert.Contains(childRows[1], screen);
            // Three backs go from the child list to the parent's page, then to the parent list,
            // then home, ready for the next call.
            Do(phone, "back", "back", "back");
        }
    }
}
