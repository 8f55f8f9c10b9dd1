using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace rentazo
{
    /// <summary>
    /// The stored list of one entry type and the logic every manager shares: search filter, date
    /// order, latest, add/update/delete with upload, next/previous and new IDs. The list is one
    /// JSON file on the server, which SyncManager.UploadData serializes from the manager's list.
    /// A child type names the ID list of its active parent (null when no parent is active): it then
    /// lists only the parent's children, and adding a child also adds its ID to the parent.
    /// </summary>
    public class EntryList<T> where T : Entry, new()
    {
        readonly string fileName;
        readonly Func<string> filter;
        readonly Func<T, string[]> texts;
        readonly Func<List<int>> parentIDs;
        readonly string parentFileName;
        List<T> items = new List<T>();

        /// <param name="filter">the manager's searchFilter</param>
        /// <param name="texts">the text fields the filter searches besides Notes</param>
        public EntryList(string fileName, Func<string> filter, Func<T, string[]> texts,
            Func<List<int>> parentIDs = null, string parentFileName = null)
        {
            this.fileName = fileName;
            this.filter = filter;
            this.texts = texts;
            this.parentIDs = parentIDs;
            this.parentFileName = parentFileName;
        }

        public List<T> Items {
            get => items;
            set => items = value ?? new List<T>();
        }

        /// <summary>
        /// As TournamentDataManager.Sort: by date, and of two entries on one date the higher ID
        /// comes first.
        /// </summary>
        public static int Sort(T x, T y) {
            return (x.Date + new TimeSpan(1, 0, 0, -x.ID)).CompareTo(y.Date + new TimeSpan(1, 0, 0, -y.ID));
        }

        /// <summary>
        /// Entries (children of the active parent, when one is active) whose notes or text fields
        /// hold the search filter, case-insensitive, sorted.
        /// </summary>
        public List<T> Get() {
            string text = filter().ToLower();
            List<int> ids = parentIDs?.Invoke();
            List<T> result = items.FindAll(item => (ids == null || ids.Contains(item.ID)) &&
                (Contains(item.Notes, text) || Array.Exists(texts(item), field => Contains(field, text))));
            result.Sort(Sort);
            return result;
        }

        static bool Contains(string field, string text) {
            return (field ?? "").ToLower().Contains(text);
        }

        public T Find(int id) {
            return items.Find(item => item.ID == id);
        }

        public T GetLatest() {
            if (items.Count == 0)
                return new T();

            T latest = items[0];
            foreach (T item in items)
                latest = Sort(item, latest) > 0 ? item : latest;
            return latest;
        }

        public bool Exists(T item) {
            return items.IndexOf(item) != -1;
        }

        /// <summary>
        /// Until SyncManager reports that downloads are completed, the entry is dropped (the
        /// download would replace the list), as in TournamentDataManager.
        /// </summary>
        public void Add(T item) {
            if (!SyncManager.DownloadsCompleted())
                return;

            items.Add(item);
            Upload();

            List<int> ids = parentIDs?.Invoke();
            if (ids != null && !ids.Contains(item.ID)) {
                ids.Add(item.ID);
                SyncManager.UploadData(parentFileName, "");
            }
        }

        public void Update(T item) {
            int index = items.IndexOf(item);
            if (index == -1) {
                Add(item);
                return;
            }

            // A listed entry with ID 0 (the demo note) gets the next free ID here.
            if (item.ID == 0)
                item.ID = GetNewID();

            items[index] = item;
            Upload();
        }

        /// <summary>
        /// Deletes the entry's media first (uploaded once), then the entry. Children and parents'
        /// ID lists are the manager's part.
        /// </summary>
        public void Delete(T item) {
            if (item is MediaEntry entry && entry.Media.Count > 0) {
                foreach (int mediaID in new List<int>(entry.Media))
                    MediaDataManager.DeleteMedia(MediaDataManager.GetMedia(mediaID));
                MediaDataManager.UploadMedias();
            }

            items.Remove(item);
            Upload();
        }

        /// <summary>
        /// Next or previous in the given (filtered) list, wrapping at both ends; an item missing
        /// from it gives the first (next) or the last (previous).
        /// </summary>
        public T GetNext(List<T> list, T item, bool next) {
            if (list.Count == 0)
                return item;

            int index = list.IndexOf(item);
            if (next) {
                index++;
                if (index >= list.Count)
                    index = 0;
            } else {
                index--;
                if (index < 0)
                    index = list.Count - 1;
            }
            return list[index];
        }

        public T GetNew() {
            return new T() { ID = GetNewID() };
        }

        int GetNewID() {
            int maxID = 0;
            foreach (T item in items)
                maxID = item.ID > maxID ? item.ID : maxID;
            return maxID + 1;
        }

        public void Upload() {
            SyncManager.UploadData(fileName, "");
        }

        public Task Download() {
            return SyncManager.DownloadData(fileName);
        }
    }

    public static class EntryList
    {
        /// <summary>
        /// Drops the IDs that match from an ID list of every entry. A changed entry gets a new list,
        /// so a caller walking the old one (TournamentDataManager.DeleteTournament) goes on safely.
        /// Returns whether any entry changed.
        /// </summary>
        public static bool DropIDs<T>(IEnumerable<T> entries, Predicate<int> drop,
            Func<T, List<int>> getIDs, Action<T, List<int>> setIDs) {
            bool changed = false;
            foreach (T entry in entries) {
                List<int> ids = getIDs(entry);
                if (ids.Exists(drop)) {
                    setIDs(entry, ids.FindAll(id => !drop(id)));
                    changed = true;
                }
            }
            return changed;
        }
    }
}
