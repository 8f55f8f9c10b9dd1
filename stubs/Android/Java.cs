// Stands in for the Android SDK's (Mono.Android) Java.Lang and Java.IO parts: the Java object base,
// Long.parseLong and java.io.File.
using System;
using System.Globalization;

namespace Java.Lang
{
    public class Object : IDisposable
    {
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Empty here, while Mono.Android's Java.Lang.Object releases its Java peer on dispose.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
        }
    }

    public sealed class Long : Object
    {
        public static long ParseLong(string s) => long.Parse(s, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture);
    }
}

namespace Java.IO
{
    public class File : Java.Lang.Object
    {
        public File(string pathname)
        {
            Path = pathname;
        }

        public File(File parent, string child) : this(System.IO.Path.Combine(parent.Path, child))
        {
        }

        public string Path { get; }

        public string AbsolutePath => System.IO.Path.GetFullPath(Path);

        public override string ToString() => Path;
    }
}
