// Stand-in for Akavache.Sqlite3's SQLitePersistentBlobCache (the real library is not available
// here). Keeps its entries in memory. Each call does its work before it returns, because the app
// does not always subscribe to the result.
using System;
using System.Collections.Generic;
using System.Reactive;
using System.Reactive.Linq;

namespace Akavache.Sqlite3
{
    public class SQLitePersistentBlobCache : IBlobCache
    {
        readonly Dictionary<string, byte[]> _entries = new Dictionary<string, byte[]>();

        /// <summary>
        /// The entries live in memory only, so nothing is pending.
        /// </summary>
        public IObservable<Unit> Flush()
        {
            return Observable.Return(Unit.Default);
        }

        public IObservable<Unit> InvalidateAll()
        {
            lock (_entries)
            {
                _entries.Clear();
            }

            return Observable.Return(Unit.Default);
        }
    }
}
