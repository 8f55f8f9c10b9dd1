/*
 * List page for belts backed by BeltDataManager. It opens AddEditBeltPage for edits, and SetActive
 * marks a chosen belt active in MediaDataManager.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace rentazo
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BeltsPage : EntryListPage<Belt>
    {
        public BeltsPage()
        {
            InitializeComponent();
        }

        protected override IEnumerable<Belt> GetEntries(string filter)
        {
            // Assigned first, because GetListItems reads this static filter.
            DataManager.BeltDataManager.searchFilter = filter;
            return DataManager.BeltDataManager.GetListItems();
        }

        protected override void DeleteEntry(Belt entry) => DataManager.BeltDataManager.DeleteListItem(entry);

        protected override Page NewEditPage() => new AddEditBeltPage();

        protected override void SetActive(Belt entry) => MediaDataManager.SetActiveBelt(entry);

        /// <summary>
        /// Adding goes through the app rather than through NewEditPage.
        /// </summary>
        public override void AddClicked(object sender, EventArgs e) => app.OnClickAddBelt();
    }
}
