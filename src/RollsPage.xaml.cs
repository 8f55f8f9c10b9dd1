/*
 * List page for rolls backed by RollDataManager. It opens AddEditRollPage for edits and marks a
 * chosen roll active.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace rentazo
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RollsPage : EntryListPage<Roll>
    {
        public RollsPage()
        {
            InitializeComponent();
        }

        protected override IEnumerable<Roll> GetEntries(string filter)
        {
            // Set before GetRolls, which reads this static filter.
            RollDataManager.searchFilter = filter;
            return RollDataManager.GetRolls();
        }

        /// <summary>
        /// Also deletes the roll's submissions.
        /// </summary>
        protected override void DeleteEntry(Roll entry) => RollDataManager.DeleteRoll(entry);

        protected override Page NewEditPage() => new AddEditRollPage();

        protected override void SetActive(Roll entry) => MediaDataManager.SetActiveRoll(entry);

        /// <summary>
        /// Adding is handed to the app.
        /// </summary>
        public override void AddClicked(object sender, EventArgs e) => app.OnClickAddRoll();
    }
}
