/*
 * Edit page for a technique, binding date and name. Existence check, add, update and next/previous
 * stepping go to TechniqueDataManager, and SetActive marks the shown technique active in
 * MediaDataManager.
 */
namespace rentazo
{
    public partial class AddEditTechniquePage : EntryEditPage<Technique>
    {
        public AddEditTechniquePage()
        {
            InitializeComponent();
            // The fields are passed only after InitializeComponent has created them.
            SetupFields(editDate, editName);
        }

        protected override bool ExistsEntry(Technique entry) => TechniqueDataManager.Exists(entry);
        protected override void AddEntry(Technique entry) => TechniqueDataManager.AddTechnique(entry);
        protected override void UpdateEntry(Technique entry) => TechniqueDataManager.UpdateTechnique(entry);
        protected override Technique GetNextEntry(Technique entry, bool next) => TechniqueDataManager.GetNext(entry, next);
        protected override void SetActive(Technique entry) => MediaDataManager.SetActiveTechnique(entry);
    }
}
