/*
 * Keeps the settings in one static field shared by the whole app; UpdateSettings swaps it, turning
 * null into defaults, and may ask SyncManager to upload settings.json, which DownloadSettings
 * fetches.
 */
using System.Threading.Tasks;

namespace rentazo {
    public static class SettingsDataManager {
        static Settings settings = new Settings();

        /// <summary>
        /// Never null: a new user has the default settings.
        /// </summary>
        public static Settings GetSettings() {
            return settings;
        }

        public static void UpdateSettings(Settings value, bool upload) {
            settings = value ?? new Settings();

            if (upload)
                SyncManager.UploadData("settings.json", "");
        }

        public static Task DownloadSettings() {
            return SyncManager.DownloadData("settings.json");
        }
    }
}
