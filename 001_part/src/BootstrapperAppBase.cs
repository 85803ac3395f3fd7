/*
 * Checks module files in two ways. The first compares a keyed SHA-1 hash of the whole file against
 * an expected hex string. The second asks Windows' WinVerifyTrust whether the file's embedded
 * signature is trusted. The WinTrust classes lay out the two structures that call reads:
 * WinTrustData points to an unmanaged copy of WinTrustFileInfo, which in turn points to the path
 * string, and each class frees its unmanaged block in its finalizer. VerifyFileSignature fills in
 * the data, makes the call without any user interface and returns the raw status code.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;

public static class FileHmac
{
	
	/// <summary>
	/// Validates whether the keyed hash of the file matches the given hash key.
	/// </summary>
	/// <param name="filepath">Absolute Path of the specified file</param>
	/// <param name="hashkey">Expected hash as an upper-case hex string</param>
	/// <param name="salt">Key used when hashing the file</param>
	public static bool VerifyFileHmac(string filepath, string hashkey, string salt)
	{
		// A null or empty expected hash fails at once, so the file is never opened in that case.
		if (string.IsNullOrEmpty(hashkey))
			return false;

		byte[] hash = ComputeFileHmac(filepath, salt);
		StringBuilder hasStr = new StringBuilder();
		// "X2" writes each byte as two upper-case hex digits, so bytes 0x0A and 0xFF give "0AFF"
		// and the 20-byte SHA-1 result gives 40 characters.
		foreach (byte his in hash)
			hasStr.AppendFormat("{0:X2}", his);

		// The comparison is ordinal and case-sensitive, so an expected hash written in lower-case
		// hex never matches.
		return hasStr.ToString() == hashkey;
	}

	public static byte[] ComputeFileHmac(string filepath, string salt)
	{
		// The salt's ASCII bytes become the HMAC key, so callers must supply the same salt that
		// produced the expected hash.
		byte[] saltkey = Encoding.ASCII.GetBytes(salt);
		HMACSHA1 hMACValue = new HMACSHA1(saltkey);

		using (FileStream file = new FileStream(filepath, FileMode.Open, FileAccess.Read))
		{
			// The whole file is read into one buffer and hashed in a single call.
			byte[] fileBytes = new byte[file.Length];
			file.Read(fileBytes, 0, (int)file.Length);

			byte[] md = hMACValue.ComputeHash(fileBytes);
			return md;
		}
	}

}

#region WinTrust

[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
internal class WinTrustFileInfo
{
	/// <summary>
	/// The structure's own marshalled size is recorded in its first field, as WinVerifyTrust
	/// expects.
	/// </summary>
	private UInt32 cbStruct = (uint) Marshal.SizeOf(typeof(WinTrustFileInfo));
	private IntPtr pszFilePath; // required, file name to be verified
	private IntPtr hFile = IntPtr.Zero; // optional, open handle to FilePath
	private IntPtr pgKnownSubject = IntPtr.Zero; // optional: subject type if it is known

	public WinTrustFileInfo(string _filePath)
	{
		pszFilePath = Marshal.StringToCoTaskMemAuto(_filePath);
	}

	~WinTrustFileInfo()
	{
		Marshal.FreeCoTaskMem(pszFilePath);
	}
}

[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
internal partial class WinTrustData
{
	private UInt32 cbStruct;
	private IntPtr pPolicyCallbackData;
	private IntPtr pSIPClientData;
	private UInt32 dwUIChoice = 2; // WTD_UI_NONE
	private UInt32 fdwRevocationChecks = 0; // WTD_REVOKE_NONE
	private UInt32 dwUnionChoice = 1; // WTD_CHOICE_FILE
	private IntPtr pFileInfo;
	private UInt32 dwStateAction = 0; // WTD_STATEACTION_IGNORE
	private IntPtr hWVTStateData;
	private IntPtr pwszURLReference = IntPtr.Zero;
	private UInt32 dwProvFlags = 0x100; // WTD_SAFER_FLAG
	private UInt32 dwUIContext = 0; // WTD_UICONTEXT_EXECUTE

	public WinTrustData(string fileName)
	{
		cbStruct = (uint)Marshal.SizeOf(typeof(WinTrustData));
		WintrustFile = fileName;
		WinTrustFileInfo fileInfo = new WinTrustFileInfo(fileName);
		// StructureToPtr copies the fields, including the path pointer, into this new unmanaged
		// block. That block is what the call actually receives.
		pFileInfo = Marshal.AllocCoTaskMem(Marshal.SizeOf(typeof(WinTrustFileInfo)));
		Marshal.StructureToPtr(fileInfo, pFileInfo, false);
	}

	~WinTrustData()
	{
		Marshal.FreeCoTaskMem(pFileInfo);
	}

	private string WintrustFile;

}

#endregion

internal static class WinTrust
{
	[DllImport("wintrust.dll", EntryPoint = "WinVerifyTrust", ExactSpelling = true, SetLastError = false, CharSet = CharSet.Unicode)]
	static extern UInt32 WinVerifyTrust(
		[In] IntPtr hWnd,
		[In, MarshalAs(UnmanagedType.LPStruct)] Guid pgActionID,
		[In] WinTrustData pWinTrustData);

	static readonly IntPtr INVALID_HANDLE_VALUE = new IntPtr(-1);

	public static uint VerifyFileSignature(string fileName)
	{
		WinTrustData wintrust_data = new WinTrustData(fileName);

		Guid wintrust_verify_guid = new Guid("{00AAC56B-CD44-11d0-8CC2-00C04FC295EE}"); // GUID for verifying file embedded signature
		// Passing INVALID_HANDLE_VALUE as the window handle tells WinVerifyTrust there is no
		// interactive user. A result of 0 means the signature is trusted.
		uint result = WinVerifyTrust(INVALID_HANDLE_VALUE, wintrust_verify_guid, wintrust_data);
		return result;
	}

}
