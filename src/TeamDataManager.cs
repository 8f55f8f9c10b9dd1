/*
 * Wraps one EntryList of teams, stored as teams.json and searched by name, behind static methods
 * that the team pages and the other managers call. The search filter lives in a public static
 * field that the list reads through a lambda on every query, so a page filters by setting
 * searchFilter before calling GetListItems.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace rentazo.DataManager {
    public static class TeamDataManager {
        static readonly EntryList<Team> list = new EntryList<Team>("teams.json",
            () => searchFilter, team => new[] { team.Name });

        public static List<Team> ListItems {
            get => list.Items;
            set => list.Items = value;
        }

        public static string searchFilter = "";

        public static List<Team> GetListItems() => list.Get();
        public static Team GetLatestListItem() => list.GetLatest();
        public static Team GetNewTeam() => list.GetNew();
        public static bool Exists(Team team) => list.Exists(team);
        public static void AddListItem(Team team) => list.Add(team);
        public static void UpdateListItem(Team team) => list.Update(team);
        public static Team GetNext(Team item, bool next) => list.GetNext(GetListItems(), item, next);
        public static Task DownloadListItems() => list.Download();

        public static Team GetTeamByName(string name) {
            // Exact, case-sensitive name match over all teams, not only the filtered ones; the
            // first of several namesakes wins, and null comes back when none matches.
            return ListItems.Find(team => team.Name == name);
        }

        /// <summary>
        /// The team leaves the list with its media, then its members are deleted.
        /// </summary>
        public static void DeleteListItem(Team team) {
            list.Delete(team);

            foreach (int id in new List<int>(team.TeamMember)) {
                TeamMember teamMember = TeamMemberDataManager.ListItems.Find(item => item.ID == id);

                if (teamMember != null)
                    TeamMemberDataManager.DeleteListItem(teamMember);
            }
        }
    }
}
