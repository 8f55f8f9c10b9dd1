/*
 * Fills the hooks of the generic EntryListPage for teams; deletion goes through
 * TeamDataManager.DeleteListItem, so it also removes the team's members, and SetActive hands the
 * team to MediaDataManager.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace rentazo
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TeamsPage : EntryListPage<Team>
    {
        public TeamsPage()
        {
            InitializeComponent();
        }

        protected override IEnumerable<Team> GetEntries(string filter)
        {
            DataManager.TeamDataManager.searchFilter = filter;
            return DataManager.TeamDataManager.GetListItems();
        }

        protected override void DeleteEntry(Team entry) => DataManager.TeamDataManager.DeleteListItem(entry);

        protected override Page NewEditPage() => new AddEditTeamPage();

        protected override void SetActive(Team entry) => MediaDataManager.SetActiveTeam(entry);

        public override void AddClicked(object sender, EventArgs e) => app.OnClickAddTeam();
    }
}
