/*
 * Edit page for a seminar, binding date and subject. Existence check, add, update and
 * next/previous stepping go to SeminarDataManager, and SetActive marks the shown seminar active in
 * MediaDataManager.
 */
namespace rentazo
{
    public partial class AddEditSeminarPage : EntryEditPage<Seminar>
    {
        public AddEditSeminarPage()
        {
            InitializeComponent();
            // Both fields exist only after InitializeComponent.
            SetupFields(editDate, editSubject);
        }

        protected override bool ExistsEntry(Seminar entry) => SeminarDataManager.Exists(entry);
        protected override void AddEntry(Seminar entry) => SeminarDataManager.AddSeminar(entry);
        protected override void UpdateEntry(Seminar entry) => SeminarDataManager.UpdateSeminar(entry);
        protected override Seminar GetNextEntry(Seminar entry, bool next) => SeminarDataManager.GetNext(entry, next);
        protected override void SetActive(Seminar entry) => MediaDataManager.SetActiveSeminar(entry);
    }
}
