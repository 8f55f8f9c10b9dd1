/*
 * Fills the hooks of the generic EntryListPage for techniques: entries come from
 * TechniqueDataManager after its static searchFilter is set, deletion goes there too, SetActive
 * goes to MediaDataManager and adding goes to the app.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace rentazo
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TechniquesPage : EntryListPage<Technique>
    {
        public TechniquesPage()
        {
            InitializeComponent();
        }

        protected override IEnumerable<Technique> GetEntries(string filter)
        {
            TechniqueDataManager.searchFilter = filter;
            return TechniqueDataManager.GetTechniques();
        }

        protected override void DeleteEntry(Technique entry) => TechniqueDataManager.DeleteTechnique(entry);

        protected override Page NewEditPage() => new AddEditTechniquePage();

        protected override void SetActive(Technique entry) => MediaDataManager.SetActiveTechnique(entry);

        public override void AddClicked(object sender, EventArgs e) => app.OnClickAddTechnique();
    }
}
