/*
 * Edit page for a tournament match. It binds date and result and routes saving and stepping to
 * MatchDataManager.
 */
namespace rentazo
{
    public partial class AddEditMatchPage : EntryEditPage<Match>
    {
        /// <summary>
        /// Result choices. MatchDataManager hands match.Result to its list as the match's only
        /// search field.
        /// </summary>
        public static readonly string[] Results = { "Win", "Loss", "Draw" };

        public AddEditMatchPage()
        {
            InitializeComponent();
            SetupFields(editDate, editResult);
        }

        protected override bool ExistsEntry(Match entry) => DataManager.MatchDataManager.Exists(entry);
        protected override void AddEntry(Match entry) => DataManager.MatchDataManager.AddListItem(entry);
        protected override void UpdateEntry(Match entry) => DataManager.MatchDataManager.UpdateListItem(entry);
        protected override Match GetNextEntry(Match entry, bool next) => DataManager.MatchDataManager.GetNext(entry, next);
    }
}
