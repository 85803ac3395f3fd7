/*
 * Declares the kernel32 LoadLibrary, GetProcAddress and FreeLibrary functions for loading a DLL at
 * run time, finding an export by name and unloading it. LoadLibrary and FreeLibrary record the
 * Win32 last error.
 */
using System;
using System.Runtime.InteropServices;

internal class NativeMethods
{
    [DllImport("kernel32.dll", EntryPoint = "LoadLibrary", SetLastError = true)]
    public static extern IntPtr LoadLibrary(string dllName);

    [DllImport("kernel32.dll", EntryPoint = "GetProcAddress")]
    public static extern IntPtr GetProcAddress(IntPtr libraryPointer, string name);

    [DllImport("kernel32.dll", EntryPoint = "FreeLibrary", SetLastError = true)]
    public static extern bool FreeLibrary(IntPtr libraryPointer);
}
