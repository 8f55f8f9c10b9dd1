/*
 * Stores roll submissions in an EntryList backed by rollsubmissions.json, scoped to the active
 * roll's RollSubmission IDs, and exposes it as static calls. searchFilter is read at query time,
 * and each submission offers Submission and WhoSubmitted to the filter. Deleting one also removes
 * its ID from rolls.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace rentazo {
    public static class RollSubmissionDataManager {
        static readonly EntryList<RollSubmission> list = new EntryList<RollSubmission>("rollsubmissions.json",
            () => searchFilter, rollSubmission => new[] { rollSubmission.Submission, rollSubmission.WhoSubmitted },
            () => MediaDataManager.ActiveRoll?.RollSubmission, "rolls.json");

        public static List<RollSubmission> RollSubmissions {
            get => list.Items;
            set => list.Items = value;
        }

        public static string searchFilter = "";

        /// <summary>
        /// Submissions of the active roll (all when no roll is active).
        /// </summary>
        public static List<RollSubmission> GetRollSubmissions() => list.Get();
        /// <summary>
        /// Finds a submission by ID; RollDataManager.DeleteRoll uses it to resolve each of a roll's
        /// submission IDs.
        /// </summary>
        public static RollSubmission GetRollSubmission(int id) => list.Find(id);
        public static RollSubmission GetNewRollSubmission() => list.GetNew();
        public static bool Exists(RollSubmission rollSubmission) => list.Exists(rollSubmission);
        public static void AddRollSubmission(RollSubmission rollSubmission) => list.Add(rollSubmission);
        public static void UpdateRollSubmission(RollSubmission rollSubmission) => list.Update(rollSubmission);
        public static RollSubmission GetNext(RollSubmission item, bool next) => list.GetNext(GetRollSubmissions(), item, next);
        public static Task DownloadRollSubmissions() => list.Download();

        public static void DeleteRollSubmission(RollSubmission rollSubmission) {
            // Removed from its own list first. DropIDs then clears the ID from every roll and
            // reports whether anything changed, and only then is rolls.json uploaded.
            list.Delete(rollSubmission);

            if (EntryList.DropIDs(RollDataManager.Rolls, id => id == rollSubmission.ID,
                roll => roll.RollSubmission, (roll, ids) => roll.RollSubmission = ids))
                SyncManager.UploadData("rolls.json", "");
        }
    }
}
