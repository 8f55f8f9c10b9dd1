/*
 * Stores seminars in an EntryList backed by seminars.json, with no parent scoping, and exposes it
 * as static calls. searchFilter is read through a lambda whenever the list is queried, so pages
 * set it just before GetSeminars. Each seminar offers its Subject to the filter.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace rentazo {
    public static class SeminarDataManager {
        static readonly EntryList<Seminar> list = new EntryList<Seminar>("seminars.json",
            () => searchFilter, seminar => new[] { seminar.Subject });

        public static List<Seminar> Seminars {
            get => list.Items;
            set => list.Items = value;
        }

        public static string searchFilter = "";

        public static List<Seminar> GetSeminars() => list.Get();
        public static Seminar GetLatestSeminar() => list.GetLatest();
        public static Seminar GetNewSeminar() => list.GetNew();
        public static bool Exists(Seminar seminar) => list.Exists(seminar);
        public static void AddSeminar(Seminar seminar) => list.Add(seminar);
        public static void UpdateSeminar(Seminar seminar) => list.Update(seminar);
        public static void DeleteSeminar(Seminar seminar) => list.Delete(seminar);
        /// <summary>
        /// Steps through the list that GetSeminars returns at call time.
        /// </summary>
        public static Seminar GetNext(Seminar item, bool next) => list.GetNext(GetSeminars(), item, next);
        public static Task DownloadSeminars() => list.Download();
    }
}
