/*
 * Works out once, at type initialisation, whether the process runs on Windows, Linux or MacOSX,
 * and reports an OS version string. The runtime's platform id gives a first answer. Any
 * non-Windows answer is then checked by calling uname through libc, and a sysname of "Darwin"
 * turns it into MacOSX. On MacOSX the version comes from the sw_vers tool; if that fails, the
 * runtime's own version string is used.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;

namespace Velbebex.Common.Platform;

public static class HostOS
{
	public enum HostEnviroment
	{
		Windows,
		Linux,
		MacOSX
	}


	#region PInvoke

	[DllImport("libc", EntryPoint = "uname")]
	private static extern int uname (IntPtr buf);

	#endregion

	/// <summary>
	/// Ids the switch does not list count as Windows, as every Windows id does. Windows results
	/// skip the uname check, so libc is never called there.
	/// </summary>
	private static HostEnviroment FindOperatingSystem()
	{
		PlatformID os = Environment.OSVersion.Platform;
		HostEnviroment result;
		switch (os) {
			case PlatformID.Unix:
			case (PlatformID)128:
				result = HostEnviroment.Linux;
				break;
			case PlatformID.MacOSX:
				result = HostEnviroment.MacOSX;
				break;
			case PlatformID.Win32NT:
			case PlatformID.Win32S:
			case PlatformID.Win32Windows:
			case PlatformID.WinCE:
			case PlatformID.Xbox:
			default:
				result = HostEnviroment.Windows;
				break;
		}
		// A MacOSX id stays MacOSX even when uname fails, while a Unix id becomes MacOSX only when
		// uname reports Darwin.
		if (result != HostEnviroment.Windows && IsRunningOnMac())
			return HostEnviroment.MacOSX;
		return result;
	}

	public static readonly HostEnviroment HostOperatingSystem = FindOperatingSystem();

	public static string GetOsVersion()
	{
		if (HostOperatingSystem == HostEnviroment.MacOSX)
			return GetMacOsVersion() ?? Environment.OSVersion.VersionString;
		else
			return Environment.OSVersion.VersionString;
	}

	private static bool IsRunningOnMac()
	{
		IntPtr buf = IntPtr.Zero;
		// Any exception is swallowed and gives false, and the unmanaged buffer is freed on every
		// path.
		try {
			buf = Marshal.AllocHGlobal(8192);
			// This is a hacktastic way of getting sysname from uname() 
			if (uname(buf) == 0) {
				// PtrToStringAnsi stops at the first null byte, so only the first field of the
				// filled buffer is compared.
				string os = Marshal.PtrToStringAnsi(buf);
				if (os == "Darwin")
					return true;
			}
		} catch {
		} finally {
			if (buf != IntPtr.Zero)
				Marshal.FreeHGlobal(buf);
		}

		return false;
	}

	private static string GetMacOsVersion()
	{
		var result = default(string);
		try {
			Process process = new Process();
			process.StartInfo.FileName = "sw_vers";
			process.StartInfo.Arguments = "";
			process.StartInfo.UseShellExecute = false;
			process.StartInfo.RedirectStandardOutput = true;
			process.Start();
			process.WaitForExit();

			// Trace for the output "ProductName:\tA\nProductVersion:\t1.2\nBuildVersion:\tB\n":
			// newlines become spaces and the labels are dropped, giving "A  1.2  B " with doubled
			// and trailing spaces. A non-zero exit or any exception leaves null, and GetOsVersion
			// then falls back.
			if (process.ExitCode == 0) {
				result = process.StandardOutput.ReadToEnd();
				result = result.Replace('\n', ' ');
				result = result.Replace("ProductName:\t", "");
				result = result.Replace("ProductVersion:\t", " ");
				result = result.Replace("BuildVersion:\t", " ");
			}
		} catch {
			result = null;
		}

		return result;
	}

}
