/*
 * List page for belt promotions. Entries come from BeltPromotionDataManager, deletes go through
 * it, edits open AddEditBeltPromotionPage and the add button is passed to the app.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace rentazo
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BeltPromotionsPage : EntryListPage<BeltPromotion>
    {
        public BeltPromotionsPage()
        {
            InitializeComponent();
        }

        protected override IEnumerable<BeltPromotion> GetEntries(string filter)
        {
            // Set before the read, because GetListItems picks up this static filter.
            DataManager.BeltPromotionDataManager.searchFilter = filter;
            return DataManager.BeltPromotionDataManager.GetListItems();
        }

        /// <summary>
        /// Deleting also removes the ID from team members.
        /// </summary>
        protected override void DeleteEntry(BeltPromotion entry) => DataManager.BeltPromotionDataManager.DeleteListItem(entry);

        protected override Page NewEditPage() => new AddEditBeltPromotionPage();

        public override void AddClicked(object sender, EventArgs e) => app.OnClickAddBeltPromotion();
    }
}
