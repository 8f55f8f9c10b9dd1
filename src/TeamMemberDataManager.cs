/*
 * Wraps one EntryList of team members, stored as teammembers.json, searched by first and last name
 * and narrowed to the IDs held by MediaDataManager's active team. Teams, attendances and belt
 * promotions refer to members only by integer IDs, so deleting a member drops each reference or
 * deletes the linked record through that record's own manager.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace rentazo.DataManager {
    public static class TeamMemberDataManager {
        static readonly EntryList<TeamMember> list = new EntryList<TeamMember>("teammembers.json",
            () => searchFilter, teamMember => new[] { teamMember.FirstName, teamMember.LastName },
            () => MediaDataManager.ActiveTeam?.TeamMember, "teams.json");

        public static List<TeamMember> ListItems {
            get => list.Items;
            set => list.Items = value;
        }

        public static string searchFilter = "";

        /// <summary>
        /// Members of the active team (all when no team is active).
        /// </summary>
        public static List<TeamMember> GetListItems() => list.Get();
        public static TeamMember GetLatestListItem() => list.GetLatest();
        public static TeamMember GetNewTeamMember() => list.GetNew();
        public static bool Exists(TeamMember teamMember) => list.Exists(teamMember);
        public static void AddListItem(TeamMember teamMember) => list.Add(teamMember);
        /// <summary>
        /// Same call as AddListItem under a second name.
        /// </summary>
        public static void AddTeamMember(TeamMember teamMember) => list.Add(teamMember);
        public static void UpdateListItem(TeamMember teamMember) => list.Update(teamMember);
        public static TeamMember GetNext(TeamMember item, bool next) => list.GetNext(GetListItems(), item, next);
        public static Task DownloadListItems() => list.Download();

        /// <summary>
        /// The member leaves the list with its media and its teams' lists, then its attendances and
        /// belt promotions are deleted.
        /// </summary>
        public static void DeleteListItem(TeamMember teamMember) {
            list.Delete(teamMember);

            // Strips this member's ID from every team's TeamMember list; teams.json is uploaded
            // only when DropIDs reports that some list changed.
            if (EntryList.DropIDs(TeamDataManager.ListItems, id => id == teamMember.ID,
                team => team.TeamMember, (team, ids) => team.TeamMember = ids))
                SyncManager.UploadData("teams.json", "");

            // Iterates a copy of the IDs; an ID with no matching attendance is skipped.
            foreach (int id in new List<int>(teamMember.Attendance)) {
                Attendance attendance = AttendanceDataManager.ListItems.Find(item => item.ID == id);

                if (attendance != null)
                    AttendanceDataManager.DeleteListItem(attendance);
            }

            // Same pattern for belt promotions.
            foreach (int id in new List<int>(teamMember.BeltPromotion)) {
                BeltPromotion beltPromotion = BeltPromotionDataManager.ListItems.Find(item => item.ID == id);

                if (beltPromotion != null)
                    BeltPromotionDataManager.DeleteListItem(beltPromotion);
            }
        }
    }
}
