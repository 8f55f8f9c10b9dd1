/*
 * Edit page for a tournament. It binds date, name and result, routes saving and stepping to
 * TournamentDataManager and marks the shown tournament active.
 */
namespace rentazo
{
    public partial class AddEditTournamentPage : EntryEditPage<Tournament>
    {
        /// <summary>
        /// Label for the match list. MatchDataManager.GetListItems counts the active tournament's
        /// matches, so three linked matches give "Matches (3)"; with no active tournament, all
        /// matches are counted.
        /// </summary>
        protected override string ChildListText => $"Matches ({DataManager.MatchDataManager.GetListItems().Count})";

        public AddEditTournamentPage()
        {
            InitializeComponent();
            SetupFields(editDate, editName, editResult);
        }

        protected override bool ExistsEntry(Tournament entry) => TournamentDataManager.Exists(entry);
        protected override void AddEntry(Tournament entry) => TournamentDataManager.AddTournament(entry);
        protected override void UpdateEntry(Tournament entry) => TournamentDataManager.UpdateTournament(entry);
        protected override Tournament GetNextEntry(Tournament entry, bool next) => TournamentDataManager.GetNext(entry, next);
        protected override void SetActive(Tournament entry) => MediaDataManager.SetActiveTournament(entry);
    }
}
