/*
 * Edit page for a roll. It binds the date and rolled-with fields, routes saving and stepping to
 * RollDataManager and marks the shown roll active.
 */
namespace rentazo
{
    public partial class AddEditRollPage : EntryEditPage<Roll>
    {
        /// <summary>
        /// Label for the submissions list. The count comes from GetRollSubmissions, so an active
        /// roll holding two submissions reads "Submissions (2)".
        /// </summary>
        protected override string ChildListText => $"Submissions ({RollSubmissionDataManager.GetRollSubmissions().Count})";

        public AddEditRollPage()
        {
            InitializeComponent();
            SetupFields(editDate, editRolledWith);
        }

        protected override bool ExistsEntry(Roll entry) => RollDataManager.Exists(entry);
        protected override void AddEntry(Roll entry) => RollDataManager.AddRoll(entry);
        protected override void UpdateEntry(Roll entry) => RollDataManager.UpdateRoll(entry);
        protected override Roll GetNextEntry(Roll entry, bool next) => RollDataManager.GetNext(entry, next);
        protected override void SetActive(Roll entry) => MediaDataManager.SetActiveRoll(entry);
    }
}
