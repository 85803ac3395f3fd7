/*
 * Loads a native J2534 pass-thru library at run time and exposes its exported functions as typed
 * delegates. Load must succeed before any delegate property is read, because GetDelegate resolves
 * exports from the loaded module handle. Each delegate is looked up once and then cached by its
 * type. Reloading or disposing frees the module and empties the cache, so the next property read
 * resolves its delegate again. ThrowOnError turns selected result codes into exceptions.
 */
using System.Runtime.InteropServices;

namespace Velbebex.Automotive.OBD.J2534
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Text;
    using QuavoRix;

    public sealed class PassThruApi : IPassThruApi
    {
        public const string Mdi = "MDI";
        public const string Otc = "OTC VIM";

        private IntPtr _hModule = IntPtr.Zero;
        private bool _disposed;
        private readonly string _name;

        #region Import Native Methods
        [DllImport("kernel32.dll", EntryPoint = "LoadLibraryEx")]
        static extern IntPtr LoadLibraryEx([MarshalAs(UnmanagedType.LPStr)] string lpFileName, IntPtr hFile, int dwFlags);
        [DllImport("kernel32.dll", EntryPoint = "GetProcAddress")]
        static extern IntPtr GetProcAddress(IntPtr hModule, [MarshalAs(UnmanagedType.LPStr)] string lpProcName);
        [DllImport("kernel32.dll", EntryPoint = "FreeLibrary")]
        static extern bool FreeLibrary(System.IntPtr hModule);
        [DllImport("kernel32.dll", EntryPoint = "GetLastError")]
        static extern uint NativeGetLastError();
        #endregion

        /// <summary>
        /// Maps each delegate type to the delegate bound to the loaded module's export; GetDelegate
        /// fills it on first use.
        /// </summary>
        readonly Dictionary<Type, Delegate> _types = new Dictionary<Type, Delegate>();
        public PassThruApi(string name) {
            _name = name;
        }

        /// <summary>
        /// The finalizer frees the native module even if Dispose was never called.
        /// </summary>
        ~PassThruApi() {
            Dispose(false);
        }

        public string Name => _name;

        /// <summary>
        /// Each property resolves its export on first read and returns the cached delegate after
        /// that; reading one before a successful Load throws.
        /// </summary>
        public PassThruDelegates.PassThruReadVersion GetVersion => GetDelegate<PassThruDelegates.PassThruReadVersion>();

        public PassThruDelegates.PassThruOpen Open => GetDelegate<PassThruDelegates.PassThruOpen>();

        public PassThruDelegates.PassThruClose Close => GetDelegate<PassThruDelegates.PassThruClose>();

        public PassThruDelegates.PassThruConnect Connect => GetDelegate<PassThruDelegates.PassThruConnect>();

        public PassThruDelegates.PassThruDisconnect Disconnect => GetDelegate<PassThruDelegates.PassThruDisconnect>();

        public PassThruDelegates.PassThruStartMsgFilter StartMsgFilter => GetDelegate<PassThruDelegates.PassThruStartMsgFilter>();

        public PassThruDelegates.PassThruStartMsgFilter_2 StartMsgFilter2 => GetDelegate<PassThruDelegates.PassThruStartMsgFilter_2>();

        public PassThruDelegates.PassThruStopMsgFilter StopMsgFilter => GetDelegate<PassThruDelegates.PassThruStopMsgFilter>();

        public PassThruDelegates.PassThruWriteMsgs WriteMsgs => GetDelegate<PassThruDelegates.PassThruWriteMsgs>();

        public PassThruDelegates.PassThruReadMsgs ReadMsgs => GetDelegate<PassThruDelegates.PassThruReadMsgs>();

        public PassThruDelegates.PassThruIoctl Ioctl => GetDelegate<PassThruDelegates.PassThruIoctl>();

        public PassThruDelegates.PassThruIoctl_uint IoctlUint => GetDelegate<PassThruDelegates.PassThruIoctl_uint>();

        public PassThruDelegates.PassThruIoctl_intPtr IoctlIntPtr => GetDelegate<PassThruDelegates.PassThruIoctl_intPtr>();

        public PassThruDelegates.PassThruIoctl_msg IoctlMsg => GetDelegate<PassThruDelegates.PassThruIoctl_msg>();

        public PassThruDelegates.PassThruIoctl_sconfig IoctlSCfg => GetDelegate<PassThruDelegates.PassThruIoctl_sconfig>();

        /// <summary>
        /// Returns the calling thread's Win32 last-error value through kernel32 GetLastError.
        /// </summary>
        public static uint GetLibraryLoadError() {
            return NativeGetLastError();
        }

        public bool Load(string pathToLibrary) {
            // A previously loaded module is freed first and the cache cleared, so no cached
            // delegate keeps pointing into the released library.
            if (_hModule != IntPtr.Zero) {
                FreeLibrary(_hModule);
                _hModule = IntPtr.Zero;
                _types.Clear();
            }

            // With this flag Windows looks for the library's dependent DLLs in the library's own
            // folder rather than the application's folder.
            const int LOAD_WITH_ALTERED_SEARCH_PATH = 8;
            System.IntPtr hModule = LoadLibraryEx(pathToLibrary, IntPtr.Zero, LOAD_WITH_ALTERED_SEARCH_PATH);
            var loaded = hModule != IntPtr.Zero;
            // On failure no module is loaded, so any later delegate read throws until a Load
            // succeeds.
            if (!loaded) { return false; }
            _hModule = hModule;
            return true;
        }

        public string GetLastError() {
            var sb = new StringBuilder(1024);
            var d = GetDelegate<PassThruDelegates.PassThruGetLastError>();
            // The text is returned only when the driver's own GetLastError call reports NoError;
            // any other result gives an empty string.
            return (int)d(sb) != (int)PassThruError.NoError ? string.Empty : sb.ToString();
        }

        public void Dispose() {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// NoError passes. The four listed codes throw CommunicationInterfaceException. Every other
        /// code is only written to the trace with its enum description, and execution continues.
        /// </summary>
        internal static void ThrowOnError(PassThruError error)
        {
            switch (error)
            {
                case PassThruError.NoError:
                    break;
                case PassThruError.InvalidChannelID:
                case PassThruError.Failed:
                case PassThruError.DeviceNotConnected:
                case PassThruError.DeviceInUse:
                    throw new CommunicationInterfaceException(error);
                default:
                    Trace.WriteLine("PassThru Communications error: " + EnumTools.GetDescription(error));
                    return;
            }
        }

        /// <summary>
        /// Runs once, because the flag turns a repeated Dispose or a later finalizer call into a
        /// no-op. The managed delegate cache is cleared only on the Dispose path, while the native
        /// module is freed on both paths.
        /// </summary>
        void Dispose(bool disposing)
        {
            if (_disposed)
            {
                return;
            }

            _disposed = true;
            if (disposing)
            {
                _types.Clear();
            }
            FreeLibrary(_hModule);
            _hModule = IntPtr.Zero;
        }

        /// <summary>
        /// Resolves the export named by the delegate type's name up to its first underscore, wraps
        /// the function pointer in a delegate of type T and caches it.
        /// </summary>
        T GetDelegate<T>() where T : class {
            var type = typeof(T);

            Delegate del;
            if (!_types.TryGetValue(type, out del)) {
                if (!type.IsSubclassOf(typeof(Delegate))) {
                    throw new ArgumentException($"{typeof(T).Name} is not a delegate type");
                }

                if (_hModule == IntPtr.Zero) {
                    throw new Exception("_hModule is null");
                }

                // Variant types share one export: PassThruIoctl_uint and PassThruIoctl_sconfig
                // both become "PassThruIoctl", and PassThruStartMsgFilter_2 becomes
                // "PassThruStartMsgFilter".
                var procName = type.Name.Split('_')[0];

                IntPtr hMethod = GetProcAddress(_hModule, procName);
                Trace.WriteLineIf(hMethod == IntPtr.Zero, $"GetProcAddress failed for {type.Name} (hModule = 0x{_hModule:X})");

                del = Marshal.GetDelegateForFunctionPointer(hMethod, type);
                _types.Add(type, del);
            }

            return del as T;
        }
    }
}
