/*
 * Fills the hooks of the generic EntryListPage for roll submissions, routing listing, deleting,
 * editing and adding to RollSubmissionDataManager and the app; it overrides no SetActive, so the
 * base page's version applies.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace rentazo
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SubmissionsPage : EntryListPage<RollSubmission>
    {
        public SubmissionsPage()
        {
            InitializeComponent();
        }

        protected override IEnumerable<RollSubmission> GetEntries(string filter)
        {
            // The filter is stored in the manager's static field before the query and stays set
            // afterwards.
            RollSubmissionDataManager.searchFilter = filter;
            return RollSubmissionDataManager.GetRollSubmissions();
        }

        protected override void DeleteEntry(RollSubmission entry) => RollSubmissionDataManager.DeleteRollSubmission(entry);

        protected override Page NewEditPage() => new AddEditSubmissionPage();

        public override void AddClicked(object sender, EventArgs e) => app.OnClickAddSubmission();
    }
}
