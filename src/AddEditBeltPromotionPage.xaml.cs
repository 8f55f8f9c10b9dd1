/*
 * Edit page for a belt promotion, with only a date field. Existence check, add, update and
 * next/previous stepping go to BeltPromotionDataManager, whose stepping follows the active team
 * member's promotions.
 */
namespace rentazo
{
    public partial class AddEditBeltPromotionPage : EntryEditPage<BeltPromotion>
    {
        public AddEditBeltPromotionPage()
        {
            InitializeComponent();
            // Needs InitializeComponent first to create editDate.
            SetupFields(editDate);
        }

        protected override bool ExistsEntry(BeltPromotion entry) => DataManager.BeltPromotionDataManager.Exists(entry);
        protected override void AddEntry(BeltPromotion entry) => DataManager.BeltPromotionDataManager.AddListItem(entry);
        protected override void UpdateEntry(BeltPromotion entry) => DataManager.BeltPromotionDataManager.UpdateListItem(entry);
        protected override BeltPromotion GetNextEntry(BeltPromotion entry, bool next) => DataManager.BeltPromotionDataManager.GetNext(entry, next);
    }
}
