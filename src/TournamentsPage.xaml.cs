/*
 * Fills the hooks of the generic EntryListPage for tournaments: entries come from
 * TournamentDataManager after its static searchFilter is set, deletion goes there too, SetActive
 * goes to MediaDataManager and adding goes to the app.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace rentazo
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TournamentsPage : EntryListPage<Tournament>
    {
        public TournamentsPage()
        {
            InitializeComponent();
        }

        protected override IEnumerable<Tournament> GetEntries(string filter)
        {
            TournamentDataManager.searchFilter = filter;
            return TournamentDataManager.GetTournaments();
        }

        protected override void DeleteEntry(Tournament entry) => TournamentDataManager.DeleteTournament(entry);

        protected override Page NewEditPage() => new AddEditTournamentPage();

        protected override void SetActive(Tournament entry) => MediaDataManager.SetActiveTournament(entry);

        public override void AddClicked(object sender, EventArgs e) => app.OnClickAddTournament();
    }
}
