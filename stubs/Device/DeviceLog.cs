// Stand-in for what a phone shows outside the app's pages (toasts, the activities it opens,
// shared text, e-mail sent): each event is printed as one line and kept for tests.
using System;
using System.Collections.Generic;
using System.IO;

namespace Stubs
{
    public static class DeviceLog
    {
        public static Action<string> Output = Console.WriteLine;
        public static readonly List<string> Lines = new List<string>();

        public static void Print(string line)
        {
            lock (Lines)
                Lines.Add(line);
            Output?.Invoke(line);
        }

        /// <summary>The app's data folder (Personal = $HOME); the device's other folders sit beside it.</summary>
        public static string DataFolder => Environment.GetFolderPath(Environment.SpecialFolder.Personal);

        public static string DeviceFolder(string name)
        {
            var path = Path.Combine(Path.GetDirectoryName(Path.GetFullPath(DataFolder).TrimEnd('/')), name);
            Directory.CreateDirectory(path);
            return path;
        }
    }
}
