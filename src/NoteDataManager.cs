/*
 * Stores notes in an EntryList backed by notes.json, with no parent scoping, and exposes it as
 * static calls. searchFilter is read at query time, and each note offers its Subject to the
 * filter. AddSpecialNote seeds a demo note straight into the Items list.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace rentazo {
    public static class NoteDataManager {
        static readonly EntryList<Note> list = new EntryList<Note>("notes.json",
            () => searchFilter, note => new[] { note.Subject });

        public static List<Note> Notes {
            get => list.Items;
            set => list.Items = value;
        }

        public static string searchFilter = "";

        public static List<Note> GetNotes() => list.Get();
        public static Note GetLatestNote() => list.GetLatest();
        public static Note GetNewNote() => list.GetNew();
        public static bool Exists(Note note) => list.Exists(note);
        public static void AddNote(Note note) => list.Add(note);
        public static void UpdateNote(Note note) => list.Update(note);
        public static void DeleteNote(Note note) => list.Delete(note);
        /// <summary>
        /// Steps through GetNotes at call time.
        /// </summary>
        public static Note GetNext(Note item, bool next) => list.GetNext(GetNotes(), item, next);
        public static Task DownloadNotes() => list.Download();

        /// <summary>
        /// Adds the demo note (ID 0) unless the list already holds it. It is not uploaded here;
        /// once edited, UpdateNote gives it a real ID.
        /// </summary>
        public static void AddSpecialNote() {
            // ID 0 marks the demo note, so repeated calls add it only once: the second call finds
            // it and returns.
            if (Notes.Exists(note => note.ID == 0))
                return;

            // Added to Notes directly instead of through AddNote.
            Notes.Add(new Note() {
                ID = 0,
                Subject = "Welcome to My Bjj Notes",
                Notes = "Keep a journal of your training: techniques, rolls, belts, seminars, tournaments, " +
                    "notes and teams, with pictures and videos. Log in to add your own entries; they are " +
                    "kept safe online and come back on any phone you log in on. " +
                    "More at https://www.grapplinglog.example"
            });
        }
    }
}
