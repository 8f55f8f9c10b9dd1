/*
 * Stores attendance entries in an EntryList backed by attendances.json and exposes it through
 * static calls. Reads are scoped to the active team member's Attendance IDs. searchFilter is read
 * through a lambda at query time, so pages set it just before calling GetListItems. Deleting an
 * attendance also removes its ID from team members.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace rentazo.DataManager {
    public static class AttendanceDataManager {
        /// <summary>
        /// Attendances give the filter no text of their own, hence the empty array.
        /// </summary>
        static readonly EntryList<Attendance> list = new EntryList<Attendance>("attendances.json",
            () => searchFilter, attendance => new string[0],
            () => MediaDataManager.ActiveTeamMember?.Attendance, "teammembers.json");

        public static List<Attendance> ListItems {
            get => list.Items;
            set => list.Items = value;
        }

        public static string searchFilter = "";

        /// <summary>
        /// Attendances of the active team member (all when no member is active).
        /// </summary>
        public static List<Attendance> GetListItems() => list.Get();
        public static Attendance GetLatestListItem() => list.GetLatest();
        public static Attendance GetNewAttendance() => list.GetNew();
        public static bool Exists(Attendance attendance) => list.Exists(attendance);
        public static void AddListItem(Attendance attendance) => list.Add(attendance);
        public static void UpdateListItem(Attendance attendance) => list.Update(attendance);
        public static Attendance GetNext(Attendance item, bool next) => list.GetNext(GetListItems(), item, next);
        public static Task DownloadListItems() => list.Download();

        public static void DeleteListItem(Attendance attendance) {
            list.Delete(attendance);

            // DropIDs reports whether any member's ID list changed, and only then is
            // teammembers.json uploaded.
            if (EntryList.DropIDs(TeamMemberDataManager.ListItems, id => id == attendance.ID,
                teamMember => teamMember.Attendance, (teamMember, ids) => teamMember.Attendance = ids))
                SyncManager.UploadData("teammembers.json", "");
        }
    }
}
