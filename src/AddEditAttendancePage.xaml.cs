/*
 * Edit page for a single attendance. It binds the date field and sends the base page's existence
 * check, add, update and next/previous stepping to AttendanceDataManager.
 */
namespace rentazo
{
    public partial class AddEditAttendancePage : EntryEditPage<Attendance>
    {
        public AddEditAttendancePage()
        {
            InitializeComponent();
            // Runs after InitializeComponent, which creates editDate.
            SetupFields(editDate);
        }

        protected override bool ExistsEntry(Attendance entry) => DataManager.AttendanceDataManager.Exists(entry);
        protected override void AddEntry(Attendance entry) => DataManager.AttendanceDataManager.AddListItem(entry);
        protected override void UpdateEntry(Attendance entry) => DataManager.AttendanceDataManager.UpdateListItem(entry);
        protected override Attendance GetNextEntry(Attendance entry, bool next) => DataManager.AttendanceDataManager.GetNext(entry, next);
    }
}
