/*
 * Stores rolls in an EntryList backed by rolls.json, with no parent scoping, and exposes it as
 * static calls. searchFilter is read at query time, and each roll offers RolledWith to the filter.
 * Deleting a roll also deletes its submissions through RollSubmissionDataManager.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace rentazo {
    public static class RollDataManager {
        static readonly EntryList<Roll> list = new EntryList<Roll>("rolls.json",
            () => searchFilter, roll => new[] { roll.RolledWith });

        public static List<Roll> Rolls {
            get => list.Items;
            set => list.Items = value;
        }

        public static string searchFilter = "";

        public static List<Roll> GetRolls() => list.Get();
        public static Roll GetLatestRoll() => list.GetLatest();
        public static Roll GetNewRoll() => list.GetNew();
        public static bool Exists(Roll roll) => list.Exists(roll);
        public static void AddRoll(Roll roll) => list.Add(roll);
        public static void UpdateRoll(Roll roll) => list.Update(roll);
        public static Roll GetNext(Roll item, bool next) => list.GetNext(GetRolls(), item, next);
        public static Task DownloadRolls() => list.Download();

        /// <summary>
        /// The roll a picker shows as "RolledWith, {Date:d}" (e.g. "Alex, 3/14/2021").
        /// </summary>
        public static Roll GetRollBySelection(string selection) {
            // Searches Rolls rather than GetRolls. The short date format follows the current
            // culture, two rolls with the same RolledWith on the same day resolve to the first,
            // and no match returns null.
            return Rolls.Find(roll => string.Format("{0}, {1:d}", roll.RolledWith, roll.Date) == selection);
        }

        /// <summary>
        /// The roll leaves the list with its media, then its submissions are deleted.
        /// </summary>
        public static void DeleteRoll(Roll roll) {
            list.Delete(roll);

            // Walks a copy of the ID list, so the loop is unaffected if deleting a submission
            // changes roll.RollSubmission.
            foreach (int id in new List<int>(roll.RollSubmission)) {
                RollSubmission rollSubmission = RollSubmissionDataManager.GetRollSubmission(id);

                // IDs with no stored submission are skipped.
                if (rollSubmission != null)
                    RollSubmissionDataManager.DeleteRollSubmission(rollSubmission);
            }
        }
    }
}
