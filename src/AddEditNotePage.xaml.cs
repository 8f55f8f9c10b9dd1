/*
 * Edit page for a note. It binds date and subject and sends saving and next/previous stepping to
 * NoteDataManager, and SetActive marks the shown note active in MediaDataManager.
 */
namespace rentazo
{
    public partial class AddEditNotePage : EntryEditPage<Note>
    {
        public AddEditNotePage()
        {
            InitializeComponent();
            SetupFields(editDate, editSubject);
        }

        protected override bool ExistsEntry(Note entry) => NoteDataManager.Exists(entry);
        protected override void AddEntry(Note entry) => NoteDataManager.AddNote(entry);
        protected override void UpdateEntry(Note entry) => NoteDataManager.UpdateNote(entry);
        /// <summary>
        /// Steps within the list that GetNotes returns at call time.
        /// </summary>
        protected override Note GetNextEntry(Note entry, bool next) => NoteDataManager.GetNext(entry, next);
        protected override void SetActive(Note entry) => MediaDataManager.SetActiveNote(entry);
    }
}
