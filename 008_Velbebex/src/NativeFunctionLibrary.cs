/*
 * Loads a native library by file path through the Win32 loader and hands out typed delegates for
 * its exported functions. The constructor obtains the module handle. GetDelegate resolves each
 * delegate type by export name once and caches the result. Dispose frees the module. Delegates
 * obtained earlier point into that module, so they must not be invoked after Dispose.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;

using Velbebex.Automotive;

internal sealed class NativeFunctionLibrary : IVciFunctionLibrary, IDisposable
{
    #region Private Members
    #region Dll Imports
    [DllImport("kernel32.dll", EntryPoint = "LoadLibraryEx", SetLastError = false)]
    private static extern IntPtr LoadLibraryEx([MarshalAs(UnmanagedType.LPStr)]string lpFileName, IntPtr hReservedNull, int dwFlags);

    [DllImport("kernel32.dll", EntryPoint = "GetProcAddress", SetLastError = false)]
    private static extern IntPtr GetProcAddress(IntPtr hModule, [MarshalAs(UnmanagedType.LPStr)]string lpProcName);

    [DllImport("kernel32.dll", EntryPoint = "FreeLibrary", SetLastError = false)]
    private static extern bool FreeLibrary(IntPtr hModule);

    [DllImport("kernel32.dll", EntryPoint = "GetLastError", SetLastError = false)]
    private static extern uint GetLastError();
    #endregion Dll Imports

    private const int MODULE_FLAGS = 8;

    /// <summary>
    /// Cache keyed by delegate type, so each export is looked up and marshalled only once; nothing
    /// ever removes entries, and Dispose leaves the cache as it is.
    /// </summary>
    private readonly Dictionary<Type, Delegate> _loadedDelegates = new Dictionary<Type, Delegate>();
    private bool _disposed = false;
    private IntPtr _hModule = IntPtr.Zero;
    #endregion Private Members

    #region Constructor
    internal NativeFunctionLibrary(FileInfo libFile)
    {
        if (this._hModule != IntPtr.Zero)
        {
            // Theoretically this is never reached since the constructor would fail,
            // but whatever.  We can never be 100% sure, so let's free everything.
            FreeLibrary(this._hModule);
            this._hModule = IntPtr.Zero;
        }

        // A zero handle means the load failed; it becomes a FileLoadException carrying the full
        // path, which callers can catch to skip just this library.
        this._hModule = LoadLibraryEx(libFile.FullName, IntPtr.Zero, MODULE_FLAGS);
        if (this._hModule == IntPtr.Zero)
        {
            throw new FileLoadException("Failed to load specified API library.", libFile.FullName);
        }
    }
    #endregion Constructor

    #region IDisposable Members
    /// <summary>
    /// Implementation of the IDisposable.Dispose interface method
    /// Suppresses de-construction via the GC queue and distirbutes clean-up to owned components
    /// </summary>
    public void Dispose()
    {
        // The flag makes a repeated Dispose a no-op, so FreeLibrary runs only on the first call.
        if (this._disposed)
            return;

        this._disposed = true;
        this.CleanUp_Win32(true);
        GC.SuppressFinalize(this);
    }
    #endregion IDisposable Members

    #region Public Methods
    /// <summary>
    /// Gets the specified delegate from the loaded library.
    /// </summary>
    /// <typeparam name="T">Delegate to load from the PDU library.</typeparam>
    [DebuggerStepThrough]
    public T GetDelegate<T>() where T : Delegate
    {
        var type = typeof(T);


        Delegate del;
        if (!_loadedDelegates.TryGetValue(type, out del))
        {

            if (this._hModule == IntPtr.Zero)
            {
                throw new InvalidOperationException("_hModule is null");
            }


            // The export name is the delegate type's name up to the first "__", so a type named
            // Open__Alt resolves the export Open; a name without the separator is used whole.
            var exportName = type.Name.Split(NameSeparators, StringSplitOptions.None)[0];
            var lpFuncAddr = GetProcAddress(this._hModule, exportName);

            // A missing export is only traced here, and the zero pointer still goes on to
            // marshalling.
            Trace.WriteLineIf(lpFuncAddr == IntPtr.Zero, string.Format("GetProcAddress failed for {0} (hModule = 0x{1:X})", type.Name, this._hModule));

            del = (Delegate)Marshal.GetDelegateForFunctionPointer(lpFuncAddr, type);
            // Add rather than the indexer is fine because this branch runs only after TryGetValue
            // found no entry for the type.
            _loadedDelegates.Add(type, del);
        }

        var result = del as T;
        if (result != null)
        {
            return result;
        }

        throw new MissingMethodException("The search did not return a delegate.");
    }
    #endregion Public Methods

    #region Private Methods
    private void CleanUp_Win32(bool blnDisposing)
    {
        FreeLibrary(this._hModule);
        // Zeroing the handle makes GetDelegate throw InvalidOperationException for types not yet
        // cached, though already cached delegates are still returned.
        this._hModule = IntPtr.Zero;
    }

    /// <summary>
    /// Separator used by GetDelegate's export-name split; it is an array because the Split overload
    /// taking StringSplitOptions expects string[].
    /// </summary>
    internal static readonly string[] NameSeparators = new[] { "__" };
    #endregion Private Methods
}
