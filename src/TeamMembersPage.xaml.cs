/*
 * Fills the hooks of the generic EntryListPage for team members, routing listing, deleting,
 * editing, activating and adding to TeamMemberDataManager, MediaDataManager and the app. Because
 * the manager narrows its list to the active team's member IDs, this page shows only that team's
 * members while a team is active.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace rentazo
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TeamMembersPage : EntryListPage<TeamMember>
    {
        public TeamMembersPage()
        {
            InitializeComponent();
        }

        protected override IEnumerable<TeamMember> GetEntries(string filter)
        {
            DataManager.TeamMemberDataManager.searchFilter = filter;
            return DataManager.TeamMemberDataManager.GetListItems();
        }

        protected override void DeleteEntry(TeamMember entry) => DataManager.TeamMemberDataManager.DeleteListItem(entry);

        protected override Page NewEditPage() => new AddEditTeamMemberPage();

        protected override void SetActive(TeamMember entry) => MediaDataManager.SetActiveTeamMember(entry);

        public override void AddClicked(object sender, EventArgs e) => app.OnClickAddTeamMember();
    }
}
