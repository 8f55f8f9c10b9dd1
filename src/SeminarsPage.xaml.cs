/*
 * Fills the hooks of the generic EntryListPage for seminars, routing listing, deleting, editing,
 * activating and adding to SeminarDataManager, MediaDataManager and the app.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace rentazo
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SeminarsPage : EntryListPage<Seminar>
    {
        public SeminarsPage()
        {
            InitializeComponent();
        }

        protected override IEnumerable<Seminar> GetEntries(string filter)
        {
            // The filter travels through a static field rather than an argument, so it stays set
            // for any later caller of the manager.
            SeminarDataManager.searchFilter = filter;
            return SeminarDataManager.GetSeminars();
        }

        protected override void DeleteEntry(Seminar entry) => SeminarDataManager.DeleteSeminar(entry);

        protected override Page NewEditPage() => new AddEditSeminarPage();

        protected override void SetActive(Seminar entry) => MediaDataManager.SetActiveSeminar(entry);

        public override void AddClicked(object sender, EventArgs e) => app.OnClickAddSeminar();
    }
}
