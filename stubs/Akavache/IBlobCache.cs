// Stand-in for Akavache's IBlobCache (the real library is not available here). Only the calls
// the app makes.
using System;
using System.Reactive;

namespace Akavache
{
    public interface IBlobCache
    {
        /// <summary>
        /// Writes pending entries out. Done when the call returns.
        /// </summary>
        IObservable<Unit> Flush();

        /// <summary>
        /// Removes every entry. Done when the call returns.
        /// </summary>
        IObservable<Unit> InvalidateAll();
    }
}
