/*
 * Stores belt promotions in an EntryList backed by beltpromotions.json and exposes it through
 * static calls. Reads are limited to the active team member's BeltPromotion IDs. searchFilter is
 * read through a lambda when the list is queried, so pages assign it just before GetListItems.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace rentazo.DataManager {
    public static class BeltPromotionDataManager {
        /// <summary>
        /// Promotions give the filter no text fields, hence the empty array.
        /// </summary>
        static readonly EntryList<BeltPromotion> list = new EntryList<BeltPromotion>("beltpromotions.json",
            () => searchFilter, beltPromotion => new string[0],
            () => MediaDataManager.ActiveTeamMember?.BeltPromotion, "teammembers.json");

        public static List<BeltPromotion> ListItems {
            get => list.Items;
            set => list.Items = value;
        }

        public static string searchFilter = "";

        /// <summary>
        /// Belt promotions of the active team member (all when no member is active).
        /// </summary>
        public static List<BeltPromotion> GetListItems() => list.Get();
        public static BeltPromotion GetLatestListItem() => list.GetLatest();
        public static BeltPromotion GetNewBeltPromotion() => list.GetNew();
        public static bool Exists(BeltPromotion beltPromotion) => list.Exists(beltPromotion);
        public static void AddListItem(BeltPromotion beltPromotion) => list.Add(beltPromotion);
        public static void UpdateListItem(BeltPromotion beltPromotion) => list.Update(beltPromotion);
        public static BeltPromotion GetNext(BeltPromotion item, bool next) => list.GetNext(GetListItems(), item, next);
        public static Task DownloadListItems() => list.Download();

        public static void DeleteListItem(BeltPromotion beltPromotion) {
            // The promotion leaves its own list first. DropIDs then clears its ID from each team
            // member and reports whether any list changed, and only a change uploads
            // teammembers.json.
            list.Delete(beltPromotion);

            if (EntryList.DropIDs(TeamMemberDataManager.ListItems, id => id == beltPromotion.ID,
                teamMember => teamMember.BeltPromotion, (teamMember, ids) => teamMember.BeltPromotion = ids))
                SyncManager.UploadData("teammembers.json", "");
        }
    }
}
