using System;

namespace BelbeLio
{
    [Preserve]
    public static class LinkerPreserve
    {
        static LinkerPreserve()
        {
            // Referencing the SQLite blob cache type keeps the linker from stripping it; the
            // constructor is never meant to run.
            throw new Exception(typeof(Akavache.Sqlite3.SQLitePersistentBlobCache).FullName);
        }
    }

    /// <summary>
    /// Attribute used to mark keep protection against linker stripping
    /// </summary>
    public class PreserveAttribute : Attribute
    {
        public PreserveAttribute ()
        {
        }
    }
}
