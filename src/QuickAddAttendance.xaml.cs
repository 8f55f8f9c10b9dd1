/*
 * Quick-add form that logs an attendance for a team member picked from a list, with member and
 * date fields. The overrides give the base page the members, each member's label, the ID list that
 * holds the member's attendances, and the calls that save the attendance and the member.
 */
using System.Collections.Generic;

namespace rentazo
{
    public partial class QuickAddAttendance : QuickAddPage<Attendance, TeamMember>
    {
        public QuickAddAttendance()
        {
            InitializeComponent();
            SetupQuickAdd(editTeamMember, editDate);
        }

        protected override bool ExistsEntry(Attendance entry) => DataManager.AttendanceDataManager.Exists(entry);
        protected override void AddEntry(Attendance entry) => DataManager.AttendanceDataManager.AddListItem(entry);
        protected override void UpdateEntry(Attendance entry) => DataManager.AttendanceDataManager.UpdateListItem(entry);
        /// <summary>
        /// A copy, so the picker's list is not TeamMemberDataManager's own list object.
        /// </summary>
        protected override List<TeamMember> GetParents() => new List<TeamMember>(DataManager.TeamMemberDataManager.ListItems);
        protected override string ParentText(TeamMember parent) => $"{parent.FirstName} {parent.LastName}";
        protected override List<int> ChildIDs(TeamMember parent) => parent.Attendance;
        protected override void UpdateParent(TeamMember parent) => DataManager.TeamMemberDataManager.UpdateListItem(parent);
    }
}
