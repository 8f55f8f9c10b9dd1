/*
 * Quick-add form that records a belt promotion for a team member chosen by full name, with member
 * and date fields. It supplies the base page with the members, each member's BeltPromotion ID list
 * and the calls that save the promotion and the updated member.
 */
using System.Collections.Generic;

namespace rentazo
{
    public partial class QuickAddBeltPromotion : QuickAddPage<BeltPromotion, TeamMember>
    {
        public QuickAddBeltPromotion()
        {
            InitializeComponent();
            SetupQuickAdd(editTeamMember, editDate);
        }

        protected override bool ExistsEntry(BeltPromotion entry) => DataManager.BeltPromotionDataManager.Exists(entry);
        protected override void AddEntry(BeltPromotion entry) => DataManager.BeltPromotionDataManager.AddListItem(entry);
        protected override void UpdateEntry(BeltPromotion entry) => DataManager.BeltPromotionDataManager.UpdateListItem(entry);
        protected override List<TeamMember> GetParents() => new List<TeamMember>(DataManager.TeamMemberDataManager.ListItems);
        protected override string ParentText(TeamMember parent) => $"{parent.FirstName} {parent.LastName}";
        /// <summary>
        /// This is the same BeltPromotion list that BeltPromotionDataManager uses to scope reads to
        /// the active member.
        /// </summary>
        protected override List<int> ChildIDs(TeamMember parent) => parent.BeltPromotion;
        protected override void UpdateParent(TeamMember parent) => DataManager.TeamMemberDataManager.UpdateListItem(parent);
    }
}
