/*
 * Edit page for a submission within a roll. It binds the date, submission and who-submitted fields
 * and routes saving and stepping to RollSubmissionDataManager.
 */
namespace rentazo
{
    public partial class AddEditSubmissionPage : EntryEditPage<RollSubmission>
    {
        /// <summary>
        /// Who-submitted choices. RollSubmissionDataManager gives its list WhoSubmitted and
        /// Submission as search fields.
        /// </summary>
        public static readonly string[] WhoSubmittedSource = { "Self", "Opponent" };

        public AddEditSubmissionPage()
        {
            InitializeComponent();
            SetupFields(editDate, editSubmission, editWhoSubmitted);
        }

        protected override bool ExistsEntry(RollSubmission entry) => RollSubmissionDataManager.Exists(entry);
        protected override void AddEntry(RollSubmission entry) => RollSubmissionDataManager.AddRollSubmission(entry);
        protected override void UpdateEntry(RollSubmission entry) => RollSubmissionDataManager.UpdateRollSubmission(entry);
        protected override RollSubmission GetNextEntry(RollSubmission entry, bool next) => RollSubmissionDataManager.GetNext(entry, next);
    }
}
