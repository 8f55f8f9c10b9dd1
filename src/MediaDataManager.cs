using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using rentazo.DataManager;

namespace rentazo {
    /// <summary>
    /// The pictures and videos (medias.json) and the entry they are taken for: the active team
    /// member when one is set, else the active top-level entry. The active entries also give the
    /// child managers their parent.
    /// </summary>
    public static class MediaDataManager {
        static List<Media> medias = new List<Media>();
        public static List<Media> Medias {
            get => medias;
            set => medias = value ?? new List<Media>();
        }

        static MediaEntry activeEntry;
        static TeamMember activeTeamMember;

        public static Roll ActiveRoll => activeEntry as Roll;
        public static Tournament ActiveTournament => activeEntry as Tournament;
        public static Team ActiveTeam => activeEntry as Team;
        public static TeamMember ActiveTeamMember => activeTeamMember;

        static MediaEntry ActiveMediaEntry => activeTeamMember ?? activeEntry;

        static string PersonalFolder => Environment.GetFolderPath(Environment.SpecialFolder.Personal);

        /// <summary>
        /// Every list whose entries carry media, with its file on the server.
        /// </summary>
        static (Type Type, IEnumerable<MediaEntry> Entries, string FileName)[] MediaEntryLists() {
            return new (Type, IEnumerable<MediaEntry>, string)[] {
                (typeof(Technique), TechniqueDataManager.Techniques, "techniques.json"),
                (typeof(Roll), RollDataManager.Rolls, "rolls.json"),
                (typeof(Belt), BeltDataManager.ListItems, "belts.json"),
                (typeof(Seminar), SeminarDataManager.Seminars, "seminars.json"),
                (typeof(Tournament), TournamentDataManager.Tournaments, "tournaments.json"),
                (typeof(Note), NoteDataManager.Notes, "notes.json"),
                (typeof(Team), TeamDataManager.ListItems, "teams.json"),
                (typeof(TeamMember), TeamMemberDataManager.ListItems, "teammembers.json"),
            };
        }

        public static Media GetNewMedia() {
            int maxID = 0;
            foreach (Media media in medias)
                maxID = media.ID > maxID ? media.ID : maxID;
            return new Media() { ID = maxID + 1 };
        }

        /// <summary>
        /// A new Media with ID 0 when none has the ID.
        /// </summary>
        public static Media GetMedia(int id) {
            return medias.Find(media => media.ID == id) ?? new Media();
        }

        public static List<Media> GetMedias(List<int> ids) {
            List<Media> result = new List<Media>();
            foreach (int id in ids) {
                Media media = medias.Find(item => item.ID == id);
                if (media != null)
                    result.Add(media);
            }
            return result;
        }

        /// <summary>
        /// A copy of the active entry's media IDs, or the IDs of all media when no entry is active.
        /// </summary>
        public static List<int> GetMediaIDs() {
            MediaEntry entry = ActiveMediaEntry;
            if (entry != null)
                return new List<int>(entry.Media);

            return medias.ConvertAll(media => media.ID);
        }

        public static void AddMedia(Media media) {
            medias.Add(media);
            ActiveMediaEntry?.Media.Add(media.ID);

            UploadMedias();
            UploadActiveEntity();
        }

        /// <summary>
        /// Removes the media from the list and from every entry, deletes its local file (and a
        /// video's .png thumbnail) and its copy on the server. Uploading the lists is the caller's
        /// part (UploadMedias, UploadActiveEntity).
        /// </summary>
        public static void DeleteMedia(Media media) {
            if (media == null || media.ID == 0)
                return;

            medias.RemoveAll(item => item.ID == media.ID);
            foreach (var list in MediaEntryLists())
                EntryList.DropIDs(list.Entries, id => id == media.ID, entry => entry.Media, (entry, ids) => entry.Media = ids);

            if (media.Source == "")
                return;

            string path = Path.Combine(PersonalFolder, media.Source);
            File.Delete(path);
            if (media.Type == MediaType.Video)
                File.Delete(Path.ChangeExtension(path, ".png"));

            SyncManager.DeleteOfflineFile(media.Source);
            SyncManager.DeleteMediaFile(media.Source);
        }

        public static void UploadMedias() {
            SyncManager.UploadData("medias.json", "");
        }

        /// <summary>
        /// Uploads the list file of the active entry's type.
        /// </summary>
        public static void UploadActiveEntity() {
            MediaEntry entry = ActiveMediaEntry;
            if (entry == null)
                return;

            foreach (var list in MediaEntryLists())
                if (list.Type == entry.GetType())
                    SyncManager.UploadData(list.FileName, "");
        }

        public static Task DownloadMedias() {
            return SyncManager.DownloadData("medias.json");
        }

        /// <summary>
        /// Deletes the local media files (norrotec_*.jpg/.mp4 and video thumbnails .png) that no
        /// media names.
        /// </summary>
        public static Task PurgeMedia() {
            HashSet<string> names = new HashSet<string>();
            foreach (Media media in medias) {
                names.Add(media.Source);
                if (media.Type == MediaType.Video)
                    names.Add(Path.ChangeExtension(media.Source, ".png"));
            }

            foreach (string file in Directory.GetFiles(PersonalFolder, "norrotec_*")) {
                string name = Path.GetFileName(file);
                string extension = Path.GetExtension(name).ToLower();

                if ((extension == ".jpg" || extension == ".mp4" || extension == ".png") && !names.Contains(name)) {
                    File.Delete(file);
                    SyncManager.DeleteOfflineFile(name);
                }
            }
            return Task.CompletedTask;
        }

        /// <summary>
        /// Drops the media IDs that name no media from every entry and uploads the lists that
        /// changed.
        /// </summary>
        public static void CleanupMediaIDs() {
            HashSet<int> ids = new HashSet<int>(medias.ConvertAll(media => media.ID));

            foreach (var list in MediaEntryLists())
                if (EntryList.DropIDs(list.Entries, id => !ids.Contains(id), entry => entry.Media, (entry, mediaIDs) => entry.Media = mediaIDs))
                    SyncManager.UploadData(list.FileName, "");
        }

        static void SetActive<T>(T entry) where T : MediaEntry {
            if (entry != null) {
                activeEntry = entry;
                activeTeamMember = null;
            } else if (activeEntry is T) {
                activeEntry = null;
            }
        }

        public static void SetActiveTechnique(Technique technique) => SetActive(technique);
        public static void SetActiveRoll(Roll roll) => SetActive(roll);
        public static void SetActiveBelt(Belt belt) => SetActive(belt);
        public static void SetActiveSeminar(Seminar seminar) => SetActive(seminar);
        public static void SetActiveTournament(Tournament tournament) => SetActive(tournament);
        public static void SetActiveNote(Note note) => SetActive(note);
        public static void SetActiveTeam(Team team) => SetActive(team);

        /// <summary>
        /// Keeps the active team, so the member's team stays its parent.
        /// </summary>
        public static void SetActiveTeamMember(TeamMember teamMember) {
            activeTeamMember = teamMember;
        }

        public static void ResetActiveObjects() {
            activeEntry = null;
            activeTeamMember = null;
        }

        public static void ResetActiveObjectsAndFilters() {
            ResetActiveObjects();

            TechniqueDataManager.searchFilter = "";
            RollDataManager.searchFilter = "";
            RollSubmissionDataManager.searchFilter = "";
            BeltDataManager.searchFilter = "";
            SeminarDataManager.searchFilter = "";
            TournamentDataManager.searchFilter = "";
            MatchDataManager.searchFilter = "";
            NoteDataManager.searchFilter = "";
            TeamDataManager.searchFilter = "";
            TeamMemberDataManager.searchFilter = "";
            AttendanceDataManager.searchFilter = "";
            BeltPromotionDataManager.searchFilter = "";
        }
    }
}
