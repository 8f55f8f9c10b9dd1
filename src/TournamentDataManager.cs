/*
 * Keeps all tournaments in one static list and serves filtered, date-ordered views of it, while
 * each change calls SyncManager to upload tournaments.json. GetTournaments applies the shared
 * searchFilter and Sort, and GetNext walks that same order. Deleting a tournament also removes its
 * media and matches through their own managers.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using rentazo.DataManager;

namespace rentazo {
    public static class TournamentDataManager {
        static List<Tournament> tournaments = new List<Tournament>();
        public static List<Tournament> Tournaments {
            get => tournaments;
            set => tournaments = value;
        }

        public static string searchFilter = "";

        /// <summary>
        /// Orders by Date ascending; both sides get one day added, so only the subtracted ID
        /// seconds break ties. Example: on one date, ID 5 becomes Date minus 5 s and ID 3 Date
        /// minus 3 s, so ID 5 sorts first.
        /// </summary>
        public static int Sort(Tournament x, Tournament y) {
            return (x.Date + new TimeSpan(1, 0, 0, -x.ID)).CompareTo(y.Date + new TimeSpan(1, 0, 0, -y.ID));
        }
        public static List<Tournament> GetTournaments() {
            List<Tournament> m_Tournaments = new List<Tournament>();
            foreach (Tournament tournament in tournaments) {
                // Case-insensitive substring test on Name, Notes or Result; an empty filter
                // matches every tournament.
                if (tournament.Name.ToLower().Contains(searchFilter.ToLower()) ||
                    tournament.Notes.ToLower().Contains(searchFilter.ToLower()) ||
                    tournament.Result.ToLower().Contains(searchFilter.ToLower()) ) {
                    m_Tournaments.Add(tournament);
                }
            }
            m_Tournaments.Sort(Sort);
            return m_Tournaments;
        }
        public static void AddTournament(Tournament tournament) {
            // Additions are dropped without notice until SyncManager reports downloads completed.
            if (!SyncManager.DownloadsCompleted())
                return;

            tournaments.Add(tournament);
            UploadTournaments();
        }
        public static void UpdateTournament(Tournament tournament) {
            // IndexOf relies on Tournament equality; an unknown item goes through AddTournament,
            // which assigns no ID.
            int index = tournaments.IndexOf(tournament);
            if (index == -1) {
                AddTournament(tournament);
                return;
            }

            if (tournament.ID == 0)
                tournament.ID = GetNewID();

            tournaments[index] = tournament;
            UploadTournaments();
        }
        public static void DeleteTournament(Tournament tournament) {
            foreach (int mediaID in tournament.Media) {
                Media media = MediaDataManager.GetMedia(mediaID);

                if (media != null)
                    MediaDataManager.DeleteMedia(media);
            }
            // Media is uploaded once after all media deletes; matches are removed afterwards
            // without an upload here.
            MediaDataManager.UploadMedias();

            foreach (int matchID in tournament.Match) {
                Match match = MatchDataManager.GetMatch(matchID);

                if (match != null)
                    MatchDataManager.DeleteListItem(match);
            }

            tournaments.Remove(tournament);
            UploadTournaments();
        }

        public static Tournament GetLatestTournament() {
            if (tournaments.Count == 0)
                return new Tournament();

            // The stored list is itself sorted in place.
            tournaments.Sort(Sort);
            // After the ascending sort the last entry has the latest date; an empty list yields a
            // fresh default Tournament.
            return tournaments[tournaments.Count - 1];
        }

        public static Tournament GetTournamentBySelection(string tournamentName) {
            return tournaments.Find(obj => obj.Name == tournamentName);
        }

        public static bool Exists(Tournament tournament) {
            return !(tournaments.IndexOf(tournament) == -1);
        }

        public static void UploadTournaments() {
            SyncManager.UploadData("tournaments.json", "");
        }
        public static async Task DownloadTournaments() {
            await SyncManager.DownloadData("tournaments.json");
        }
        public static Tournament GetNext(Tournament item, bool next) {
            List<Tournament> m_Tournaments = GetTournaments();

            if (m_Tournaments.Count == 0)
                return item;

            m_Tournaments.Sort(Sort);
            // An item missing from the filtered list gives -1, so next returns the first entry and
            // previous reaches -2 and wraps to the last.
            int index = m_Tournaments.IndexOf(item);

            if (next) {
                index++;
                if (index >= m_Tournaments.Count)
                    index = 0;
            } else {
                index--;
                if (index < 0)
                    index = m_Tournaments.Count - 1;
            }
            item = m_Tournaments[index];
            return item;
        }

        public static Tournament GetNewTournament() {
            return new Tournament() { ID = GetNewID() };
        }

        static int GetNewID() {
            // One more than the highest ID, so an empty list gives 1; a freed ID is reused only if
            // it was the highest.
            int maxID = 0;
            foreach (Tournament item in tournaments)
                maxID = item.ID > maxID ? item.ID : maxID;

            maxID = maxID + 1;
            return maxID;
        }
    }
}
