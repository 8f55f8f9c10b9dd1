/*
 * Wraps one EntryList of techniques, stored as techniques.json and searched by name, behind static
 * methods; the list reads the public searchFilter through a lambda on each query, so callers set
 * the field before GetTechniques.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace rentazo {
    public static class TechniqueDataManager {
        static readonly EntryList<Technique> list = new EntryList<Technique>("techniques.json",
            () => searchFilter, technique => new[] { technique.Name });

        public static List<Technique> Techniques {
            get => list.Items;
            set => list.Items = value;
        }

        public static string searchFilter = "";

        public static List<Technique> GetTechniques() => list.Get();
        public static Technique GetLatestTechnique() => list.GetLatest();
        public static Technique GetNewTechnique() => list.GetNew();
        public static bool Exists(Technique technique) => list.Exists(technique);
        public static void AddTechnique(Technique technique) => list.Add(technique);
        public static void UpdateTechnique(Technique technique) => list.Update(technique);
        public static void DeleteTechnique(Technique technique) => list.Delete(technique);
        /// <summary>
        /// Steps through the filtered list that GetTechniques returns, so which entries are
        /// neighbours depends on the current searchFilter.
        /// </summary>
        public static Technique GetNext(Technique item, bool next) => list.GetNext(GetTechniques(), item, next);
        public static Task DownloadTechniques() => list.Download();
    }
}
