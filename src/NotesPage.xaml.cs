/*
 * List page for notes backed by NoteDataManager. It opens AddEditNotePage for edits and marks a
 * chosen note active in MediaDataManager.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace rentazo
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NotesPage : EntryListPage<Note>
    {
        public NotesPage()
        {
            InitializeComponent();
        }

        protected override IEnumerable<Note> GetEntries(string filter)
        {
            // Set first, because GetNotes reads this static filter.
            NoteDataManager.searchFilter = filter;
            return NoteDataManager.GetNotes();
        }

        protected override void DeleteEntry(Note entry) => NoteDataManager.DeleteNote(entry);

        protected override Page NewEditPage() => new AddEditNotePage();

        protected override void SetActive(Note entry) => MediaDataManager.SetActiveNote(entry);

        /// <summary>
        /// The add button goes through the app, not through NewEditPage.
        /// </summary>
        public override void AddClicked(object sender, EventArgs e) => app.OnClickAddNote();
    }
}
