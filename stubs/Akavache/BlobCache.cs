// Stand-in for Akavache's BlobCache (the real library is not available here).

namespace Akavache
{
    public static class BlobCache
    {
        static readonly IBlobCache _localMachine = new Sqlite3.SQLitePersistentBlobCache();

        /// <summary>
        /// The cache of this device.
        /// </summary>
        public static IBlobCache LocalMachine
        {
            get { return _localMachine; }
        }
    }
}
