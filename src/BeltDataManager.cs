/*
 * Stores belts in an EntryList backed by belts.json, with no parent scoping, and exposes it as
 * static calls. searchFilter is read at query time, and each belt offers its color and stripe to
 * the filter.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace rentazo.DataManager {
    public static class BeltDataManager {
        static readonly EntryList<Belt> list = new EntryList<Belt>("belts.json",
            () => searchFilter, belt => new[] { belt.Color, belt.Stripe });

        public static List<Belt> ListItems {
            get => list.Items;
            set => list.Items = value;
        }

        public static string searchFilter = "";

        public static List<Belt> GetListItems() => list.Get();
        public static Belt GetLatestListItem() => list.GetLatest();
        public static Belt GetNewBelt() => list.GetNew();
        public static bool Exists(Belt belt) => list.Exists(belt);
        public static void AddListItem(Belt belt) => list.Add(belt);
        public static void UpdateListItem(Belt belt) => list.Update(belt);
        public static void DeleteListItem(Belt belt) => list.Delete(belt);
        /// <summary>
        /// Steps through the list that GetListItems returns at call time.
        /// </summary>
        public static Belt GetNext(Belt item, bool next) => list.GetNext(GetListItems(), item, next);
        public static Task DownloadListItems() => list.Download();
    }
}
