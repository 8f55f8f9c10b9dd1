/*
 * Stores matches in an EntryList backed by matches.json, scoped to the active tournament's Match
 * IDs, and exposes it as static calls. searchFilter is read at query time, and each match offers
 * its Result to the filter. Deleting a match also removes its ID from tournaments.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace rentazo.DataManager {
    public static class MatchDataManager {
        static readonly EntryList<Match> list = new EntryList<Match>("matches.json",
            () => searchFilter, match => new[] { match.Result },
            () => MediaDataManager.ActiveTournament?.Match, "tournaments.json");

        public static List<Match> ListItems {
            get => list.Items;
            set => list.Items = value;
        }

        public static string searchFilter = "";

        /// <summary>
        /// Matches of the active tournament (all when no tournament is active).
        /// </summary>
        public static List<Match> GetListItems() => list.Get();
        public static Match GetLatestListItem() => list.GetLatest();
        public static Match GetNewMatch() => list.GetNew();
        public static Match GetMatch(int id) => list.Find(id);
        public static bool Exists(Match match) => list.Exists(match);
        public static void AddListItem(Match match) => list.Add(match);
        public static void UpdateListItem(Match match) => list.Update(match);
        /// <summary>
        /// Steps within GetListItems, so next and previous stay inside the active tournament.
        /// </summary>
        public static Match GetNext(Match item, bool next) => list.GetNext(GetListItems(), item, next);
        public static Task DownloadListItems() => list.Download();

        public static void DeleteListItem(Match match) {
            list.Delete(match);

            // A changed tournament list is saved through TournamentDataManager.UploadTournaments
            // rather than a direct upload, and only when DropIDs reports a change.
            if (EntryList.DropIDs(TournamentDataManager.Tournaments, id => id == match.ID,
                tournament => tournament.Match, (tournament, ids) => tournament.Match = ids))
                TournamentDataManager.UploadTournaments();
        }
    }
}
