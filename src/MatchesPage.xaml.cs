/*
 * List page for the active tournament's matches. It loads and deletes through MatchDataManager and
 * opens AddEditMatchPage for edits.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace rentazo
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MatchesPage : EntryListPage<Match>
    {
        public MatchesPage()
        {
            InitializeComponent();
        }

        protected override IEnumerable<Match> GetEntries(string filter)
        {
            // Must come before GetListItems, which reads this static filter.
            DataManager.MatchDataManager.searchFilter = filter;
            return DataManager.MatchDataManager.GetListItems();
        }

        /// <summary>
        /// Deleting also drops the match ID from tournaments.
        /// </summary>
        protected override void DeleteEntry(Match entry) => DataManager.MatchDataManager.DeleteListItem(entry);

        protected override Page NewEditPage() => new AddEditMatchPage();

        public override void AddClicked(object sender, EventArgs e) => app.OnClickAddMatch();
    }
}
