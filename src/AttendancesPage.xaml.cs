/*
 * List page for attendances. It feeds the base list from AttendanceDataManager, deletes through
 * it, opens AddEditAttendancePage for edits and hands the add button to the app.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace rentazo
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AttendancesPage : EntryListPage<Attendance>
    {
        public AttendancesPage()
        {
            InitializeComponent();
        }

        protected override IEnumerable<Attendance> GetEntries(string filter)
        {
            // The manager reads this static filter inside GetListItems, so it must be set first.
            DataManager.AttendanceDataManager.searchFilter = filter;
            return DataManager.AttendanceDataManager.GetListItems();
        }

        protected override void DeleteEntry(Attendance entry) => DataManager.AttendanceDataManager.DeleteListItem(entry);

        protected override Page NewEditPage() => new AddEditAttendancePage();

        public override void AddClicked(object sender, EventArgs e) => app.OnClickAddAttendance();
    }
}
