// Stand-in for Xam.Plugin.Version's CrossVersion (the real plugin is not available here). On a
// phone it reads the installed app's version; here the running app's assembly gives it.
using System;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace Version.Plugin
{
    public interface IVersion
    {
        /// <summary>
        /// The running app's version, e.g. "1.0.0".
        /// </summary>
        string Version { get; }
    }

    public static class CrossVersion
    {
        static IVersion _current;

        /// <summary>
        /// The version of the entry assembly; without one (a host that is not a program), of the
        /// assembly that first asks.
        /// </summary>
        public static IVersion Current
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                if (_current == null)
                    _current = new VersionImplementation(Assembly.GetEntryAssembly() ?? Assembly.GetCallingAssembly());
                return _current;
            }
        }
    }

    class VersionImplementation : IVersion
    {
        readonly Assembly _app;

        public VersionImplementation(Assembly app)
        {
            _app = app;
        }

        public string Version
        {
            get
            {
                var informational = _app.GetCustomAttribute<AssemblyInformationalVersionAttribute>()?.InformationalVersion;
                if (string.IsNullOrEmpty(informational))
                    return _app.GetName().Version?.ToString();

                // The build metadata after '+' (a source revision) is not part of the version.
                var plus = informational.IndexOf('+');
                return plus < 0 ? informational : informational.Substring(0, plus);
            }
        }
    }
}
