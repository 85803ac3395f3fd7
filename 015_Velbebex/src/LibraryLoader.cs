/*
 * Looks for a native library named with ".dll" in the application's base directory, then in that
 * directory's parent, and loads the first copy that loads successfully. If neither directory
 * yields one, it only traces a message.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using Velbebex.Common;

static class LibraryLoader
{
    [DllImport("kernel32.dll", EntryPoint = "LoadLibrary")]
    static extern IntPtr LoadLibrary(string lpFileName);

    public static void LoadDll(string libraryName)
    {
        var currentDir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);

        if (TryLoading(currentDir, libraryName))
            return;

        // Reached when the base directory had no matching file or its load failed.
        if (TryLoading(currentDir.Parent, libraryName))
            return;

        Tracer.WriteLine(System.Diagnostics.TraceLevel.Info, $"Library {libraryName}.dll not found. Falling back to LoadLibrary search paths", true);
    }

    private static bool TryLoading(DirectoryInfo dir, string libraryName)
    {
        string libraryFile = dir.GetFiles(libraryName + ".dll", SearchOption.TopDirectoryOnly).Select(f=>f.FullName).FirstOrDefault();
        if (string.IsNullOrEmpty(libraryFile))
            return false;

        Tracer.WriteLine(System.Diagnostics.TraceLevel.Info, $"Loading Library {libraryFile}", true);

        // A zero handle counts as failure.
        return LoadLibrary(libraryFile) != IntPtr.Zero;
    }
}
