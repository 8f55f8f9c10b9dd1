/*
 * Quick-add form that records a match under a tournament picked by name, with tournament, date and
 * result fields. Tournaments are copied from TournamentDataManager, each is shown by its Name, and
 * its Match list holds the match IDs. Saves go to MatchDataManager and TournamentDataManager.
 */
using System.Collections.Generic;

namespace rentazo
{
    public partial class QuickAddMatch : QuickAddPage<Match, Tournament>
    {
        public QuickAddMatch()
        {
            InitializeComponent();
            SetupQuickAdd(editTournament, editDate, editResult);
        }

        protected override bool ExistsEntry(Match entry) => DataManager.MatchDataManager.Exists(entry);
        protected override void AddEntry(Match entry) => DataManager.MatchDataManager.AddListItem(entry);
        protected override void UpdateEntry(Match entry) => DataManager.MatchDataManager.UpdateListItem(entry);
        protected override List<Tournament> GetParents() => new List<Tournament>(TournamentDataManager.Tournaments);
        protected override string ParentText(Tournament parent) => parent.Name;
        protected override List<int> ChildIDs(Tournament parent) => parent.Match;
        protected override void UpdateParent(Tournament parent) => TournamentDataManager.UpdateTournament(parent);
        /// <summary>
        /// Maps the picked text back to a tournament through TournamentDataManager. It pairs with
        /// ParentText, which shows Name.
        /// </summary>
        protected override Tournament GetParentBySelection(string selection) => TournamentDataManager.GetTournamentBySelection(selection);
    }
}
