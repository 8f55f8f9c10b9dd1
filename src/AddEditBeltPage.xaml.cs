/*
 * Edit page for a belt. It binds the date, color and stripe fields and routes saving and stepping
 * to BeltDataManager. SetActive also marks the shown belt active in MediaDataManager.
 */
namespace rentazo
{
    public partial class AddEditBeltPage : EntryEditPage<Belt>
    {
        /// <summary>
        /// Fixed color choices in display order. BeltDataManager passes belt.Color and belt.Stripe
        /// to its list as the belt's search fields.
        /// </summary>
        public static readonly string[] BeltColors = { "White", "Blue", "Purple", "Brown", "Black" };
        /// <summary>"" is no stripe.</summary>
        public static readonly string[] Stripes = { "", "1", "2", "3", "4" };

        public AddEditBeltPage()
        {
            InitializeComponent();
            SetupFields(editDate, editColor, editStripe);
        }

        protected override bool ExistsEntry(Belt entry) => DataManager.BeltDataManager.Exists(entry);
        protected override void AddEntry(Belt entry) => DataManager.BeltDataManager.AddListItem(entry);
        protected override void UpdateEntry(Belt entry) => DataManager.BeltDataManager.UpdateListItem(entry);
        protected override Belt GetNextEntry(Belt entry, bool next) => DataManager.BeltDataManager.GetNext(entry, next);
        protected override void SetActive(Belt entry) => MediaDataManager.SetActiveBelt(entry);
    }
}
