/*
 * Decides whether a module file passes a trust check. A file passes if it matches a listed entry
 * by host platform and keyed hash. Otherwise it passes if Windows reports its embedded signature
 * as trusted and the signing certificate has the expected subject and issuer. Each outcome is
 * written to the log, and any exception on the signature path counts as a failure.
 */
using System;
using System.Security.Cryptography.X509Certificates;
using Velbebex.Common.Platform;

namespace Velbebex.Common.Crypto;

public static class DigitalSignature
{
	/// <summary>
	/// True only when the module (a file name in <paramref name="folder"/>, or in the program's
	/// folder when that is empty) is there and passes <see cref="VerifyModuleTrust"/>.
	/// </summary>
	public static bool IsModuleValid(string moduleName, string folder)
	{
		// An empty or null folder falls back to the executable's own directory.
		string modulePath = System.IO.Path.Combine(string.IsNullOrEmpty(folder) ? Velbebex.Common.Preferences.ApplicationPaths.ExecutableDirectory : folder, moduleName);
		// A missing file returns false without logging. Passing null entries means only the
		// signature check applies.
		return System.IO.File.Exists(modulePath) && VerifyModuleTrust(modulePath, null);
	}

	public static bool ContainsMatchingModule(String modulePath, ModuleEntry[] modules)
	{
		if (modules == null)
			return false;

		foreach (ModuleEntry module in modules)
		{
			if (module == null)
				continue;

			bool platformMatches;
			// On Windows and on unknown hosts, every entry's platform is accepted. On Linux, a
			// 64-bit process needs "x86_64" and a 32-bit one "i386". On macOS, only "universal" is
			// accepted.
			switch (HostOS.HostOperatingSystem)
			{
				case HostOS.HostEnviroment.Windows:
					platformMatches = true;
					break;
				case HostOS.HostEnviroment.Linux:
					platformMatches = module.GetPlatform().Equals(Environment.Is64BitProcess ? "x86_64" : "i386");
					break;
				case HostOS.HostEnviroment.MacOSX:
					platformMatches = module.GetPlatform().Equals("universal");
					break;
				default:
					platformMatches = true;
					break;
			}

			// The first entry that matches both platform and hash wins. An entry with a null or
			// empty hash never matches.
			if (platformMatches && FileHmac.VerifyFileHmac(modulePath, module.GetHash(), module.GetKey()))
				return true;
		}
		return false;
	}

	public static bool VerifyModuleTrust(String modulePath, ModuleEntry[] modules)
	{
		if (modules != null && ContainsMatchingModule(modulePath, modules))
		{
			Logger.Log(System.Diagnostics.TraceLevel.Info, "ModuleInitPass Hs");
			return true;
		}
		try
		{
			uint result = WinTrust.VerifyFileSignature(modulePath);
			// Any nonzero status means Windows did not accept the signature, and the code is
			// appended to the log line.
			if (result != 0)
			{
				Logger.Log(System.Diagnostics.TraceLevel.Error, "ModuleInitFail Bad Sub " + result);
				return false;
			}
			else
			{
				X509Certificate VerCert = X509Certificate.CreateFromSignedFile(modulePath);
				// A trusted signature is not enough by itself. The subject must equal a fixed
				// string exactly, and the issuer must begin with a fixed prefix.
				if (VerCert.Subject == "CN=Example Instruments Inc, OU=Digital ID Class 3 - Microsoft Software Validation v2, O=Example Instruments Inc, L=Sampletown, S=Sampleshire, C=GB" && VerCert.Issuer.StartsWith("CN=VeriSign Class 3 Code Signing"))
				{
					Logger.Log(System.Diagnostics.TraceLevel.Info, "ModuleInitPass WV");
					return true;
				}
				else
				{
					Logger.Log(System.Diagnostics.TraceLevel.Error, "ModuleInitFail Bad Sub");
					return false;
				}
			}
		}
		catch (Exception ex)
		{
			Logger.Log(System.Diagnostics.TraceLevel.Error, "ModuleInitFail " + ex);
			return false;
		}
	}
}
