using System;
using System.IO;
using System.Reflection;
using Velbebex.Common.Preferences;

namespace Velbebex.WebServices
{
    /// <summary>
    /// What the program tells web services about itself: its name and version, an id unique to
    /// this user on this machine (made once and kept in a file) and the user agent built from
    /// them. <typeparamref name="T"/> is the program's own subclass, made once by
    /// <see cref="Instance"/> through its private constructor.
    /// </summary>
    public abstract class UserAgentHelper<T> where T : UserAgentHelper<T>
    {
        private static readonly Lazy<T> LazyInstance = new Lazy<T>(() => (T)Activator.CreateInstance(typeof(T), true));
        private readonly object _sync = new object();
        private string _uniqueId;

        public static T Instance => LazyInstance.Value;

        public abstract string AppName();

        public virtual Version AppVersion()
        {
            return (Assembly.GetEntryAssembly() ?? typeof(T).Assembly).GetName().Version;
        }

        /// <summary>A number the program reports about its device, part of the user agent.</summary>
        protected abstract int LoadDeviceInt();

        /// <summary>The file that keeps <see cref="UniqueId"/>.</summary>
        protected virtual string UniqueIdFile => Path.Combine(ApplicationPaths.LocalUserData, "UniqueId");

        /// <summary>
        /// An id made the first time it is asked for and kept in <see cref="UniqueIdFile"/>, so
        /// every later run (and every instance) gives the same one.
        /// </summary>
        public string UniqueId
        {
            get
            {
                lock (_sync)
                {
                    if (_uniqueId != null)
                        return _uniqueId;
                    var file = UniqueIdFile;
                    Guid stored;
                    if (File.Exists(file) && Guid.TryParse(File.ReadAllText(file).Trim(), out stored))
                        return _uniqueId = stored.ToString();
                    _uniqueId = Guid.NewGuid().ToString();
                    Directory.CreateDirectory(Path.GetDirectoryName(file));
                    File.WriteAllText(file, _uniqueId);
                    return _uniqueId;
                }
            }
        }

        /// <summary>e.g. "MelnoZa/1.2.3.4 (Unix 5.10.0.0; 0f8fad5b-d9cb-469f-a165-70867728950e; -1)".</summary>
        public string UserAgent => string.Format("{0}/{1} ({2}; {3}; {4})",
            (AppName() ?? string.Empty).Replace(" ", string.Empty), AppVersion(), Environment.OSVersion, UniqueId, LoadDeviceInt());
    }
}
