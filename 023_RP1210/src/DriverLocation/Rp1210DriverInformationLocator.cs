using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;

namespace RP1210.DriverLocation
{   
	/// <summary>
	/// A class to help locate the standard locations for an RP1210 driver
	/// </summary>
	public static class Rp1210DriverInformationLocator
	{ 
		/// <summary>
		/// Attempts to find vendor files on the current computer. 
		/// This assumes the standard windows installation location for the RP1210 master ini.
		/// It also assumes that the vendor ini files are installed in the default location for this computer's windows installation.
		/// Lastly it assumes that the driver dlls are located in the windows directory or the x86 system folder
		/// </summary>
		/// <returns>An array of vendor files describing ini and dll files</returns>
		public static VendorFiles[] FindVendorFiles()
		{
			// The master ini is expected in the Windows directory, under the file name
			// RP121032.ini.
			return FindVendorFiles(Path.Combine(WindowsInstallationDirectory, "RP121032.ini"));
		}

		/// <summary>
		/// Attempt to find vendor files on the current computer. 
		/// This assumes a master ini file location is provided.
		/// This assumes that the vendor ini files are installed in a specific vendor ini location. If no location is supplied, 
		/// it is assumed that the INI file is located in the windows directory.
		/// This assumes that the driver dlls ar elocated in a specific location.
		/// If no location is supplied it will default to the windows directory and the x86 system folder
		/// </summary>
		/// <param name="masterIniFilename">The fully qualified RP121032.ini file</param>
		/// <param name="expectedVendorIniLocation">The path to vendor ini files</param>
		/// <param name="expectedVendorDllLocations">An array of paths to search for the driver dll</param>
		/// <returns>An array of vendor files</returns>
		public static VendorFiles[] FindVendorFiles(string masterIniFilename, string expectedVendorIniLocation = null, string[] expectedVendorDllLocations = null)
		{
			// Assume no drivers installed
			var vendors = Array.Empty<VendorFiles>();

			// If there's no RP121032.ini file, bail
			if (!File.Exists(masterIniFilename))
			{
				// A missing master ini is not an error; it just means no drivers were found.
				return Array.Empty<VendorFiles>();
			}

			// Else read the file and get the sections
			var masterIniContents = File.ReadAllText(masterIniFilename);

			// Remove any comments
			masterIniContents = StripComments(masterIniContents);

			// Remove excessive white space
			masterIniContents = StripExcessiveWhitespace(masterIniContents);

			// Get the sections
			var sections = GetIniSections(masterIniContents);

			// Section names are stored in upper case with their brackets, so the key must be
			// written this way.
			var hasVendorList = sections.TryGetValue("[RP1210SUPPORT]", out var vendorListAsString);
			if (!hasVendorList)
			{
				// Text that comes before any section header is stored under the empty key. It is
				// used when the file has no [RP1210SUPPORT] header.
				hasVendorList = sections.TryGetValue(string.Empty, out vendorListAsString); // Fallback
			}

			// If neither key is present, the result stays the empty array.
			if (hasVendorList)
			{
				vendors = ConvertVendorFileNamesToVendorIniFiles(BuildListOfVendorFileLocations(vendorListAsString, expectedVendorIniLocation, expectedVendorDllLocations));
			}

			return vendors;
		}

		/// <summary>
		/// Removes duplicates, ignoring case on both paths, and keeps the first match in its
		/// original order.
		/// </summary>
		private static VendorFiles[] ConvertVendorFileNamesToVendorIniFiles(IEnumerable<VendorFiles> vendorFiles)
		{
			return vendorFiles.Distinct(VendorFiles.EqualityComparer).ToArray();
		}

		/// <summary>
		/// Removes semicolon denoted comments
		/// </summary>
		/// <param name="text">The full text</param>
		private static string StripComments(string text)
		{
			// Treats everything from a ';' to the end of the line as a comment. The line break
			// itself is kept, so StripExcessiveWhitespace can still separate the tokens.
			var searchAndDestroyComments = new StringBuilder(text.Length);

			var inComment = false;

			foreach (var @char in text)
			{
				if (inComment)
				{
					// A ';' inside a value also starts a comment, because the code does not handle
					// quoting.
					if (@char == '\n' || @char == '\r')
					{
						inComment = false;
					}
				}
				else
				{
					if (@char == ';')
					{
						inComment = true;
					}
					else
					{
						searchAndDestroyComments.Append(@char);
					}
				}
			}

			return searchAndDestroyComments.ToString();
		}

		/// <summary>
		/// Gets the path to this windows installation's directory
		/// </summary>
		private static string WindowsInstallationDirectory
		{
			get
			{
				// Called with a null buffer and size zero, this returns the buffer length needed,
				// counting the terminating null.
				var requiredBufferSize = GetSystemWindowsDirectory(null, 0);

				var systemPath = new StringBuilder((int)requiredBufferSize);

				// A return of zero means failure, and the Win32 error is thrown as an exception.
				if (GetSystemWindowsDirectory(systemPath, requiredBufferSize) == default(uint))
				{
					throw new Win32Exception(Marshal.GetLastWin32Error());
				}

				return systemPath.ToString();
			}
		}

		// 'P/Invoke' for the native method which will give us the maximum possible length of the full path, to get systems path independent from the name of the sys folder 
		[DllImport("Kernel32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
		private static extern uint GetSystemWindowsDirectory([MarshalAs(UnmanagedType.LPWStr)]StringBuilder lpBuffer, uint uSize);

		private static List<VendorFiles> BuildListOfVendorFileLocations(string listOfVendorFileNamesSpaceDelimited, string expectedVendorIniLocation = null, string[] expectedVendorDllLocations = null)
		{
			var listOfVendorFiles = new List<VendorFiles>();
			// Read once here instead of calling the native function again for every default below.
			var thisSystemWindowsDirectory = WindowsInstallationDirectory;

			// If empty, use the standard windows directory location
			if (string.IsNullOrEmpty(expectedVendorIniLocation))
			{
				// A null or empty string both fall back to the Windows directory.
				expectedVendorIniLocation = thisSystemWindowsDirectory;
			}

			// If no search locations are supplied, use the standard windows directory location plus the x86 system folder
			if (expectedVendorDllLocations == null)
			{
				// If an empty array is passed it is kept, not replaced, and then no dll can be
				// found.
				var frameworkx86Directory = Environment.GetFolderPath(Environment.SpecialFolder.SystemX86);
				// The order matters: the Windows directory is searched before the x86 system
				// folder.
				expectedVendorDllLocations = new[] { thisSystemWindowsDirectory, frameworkx86Directory };
			}

			// Split the vendors on spaces (per the RP1210 Spec)
			var vendorFileNames = ConvertCommaListOfVendorFileNamesIntoIniName(
				SpliceVendorListedUnderApiImplementation(listOfVendorFileNamesSpaceDelimited)).Split(
				new[] { ' ' },
				StringSplitOptions.RemoveEmptyEntries);

			// Loop through
			foreach (var vendorFile in vendorFileNames)
			{
				// Try to find the vendor ini file
				var expectedVendorIniFilename = Path.Combine(expectedVendorIniLocation, vendorFile + ".ini");
				// A vendor is listed only when both its ini and its dll exist; missing ones are
				// skipped without any error.
				if (File.Exists(expectedVendorIniFilename))
				{
					// Find the dll in one of the locations
					foreach (var expectedVendorDllLocation in expectedVendorDllLocations)
					{
						var expectedVendorDllFilename = Path.Combine(expectedVendorDllLocation, vendorFile + ".dll");

						if (File.Exists(expectedVendorDllFilename))
						{
							listOfVendorFiles.Add(new VendorFiles(expectedVendorIniFilename, expectedVendorDllFilename));

							// Stops at the first location that has the dll, so earlier locations
							// win.
							break;
						}
					}
				}
			}

			return listOfVendorFiles;
		}

		/// <summary>
		/// Converts a comma delimited list of vendor name into a space delimited list
		/// </summary>
		/// <param name="text">The input text</param>
		/// <returns>The text (string) without commas that is now space delimited</returns>
		private static string ConvertCommaListOfVendorFileNamesIntoIniName(string text)
		{
			// Each whitespace character or comma becomes one space. Example: "A,B C" becomes "A B
			// C". The split that follows drops the empty entries.
			var convertedIniFileNames = new StringBuilder(text.Length);

			foreach (var @char in text)
			{
				if (char.IsWhiteSpace(@char) || @char == ',')
				{
					convertedIniFileNames.Append(' ');
				}
				else
				{
					convertedIniFileNames.Append(@char);
				}
			}

			return (convertedIniFileNames.ToString());
		}

		/// <summary>
		/// It happens according to TMC documentation (5.6.2) that the APIImplementations keys 
		/// will often contain multiple vendor list items on a single line
		/// This method will attempt to splice apart the vendor list items that happen to be assigned to the API Implementations key
		/// </summary>
		/// <param name="text">The vendor list section contents</param>
		/// <returns>The vendor list assigned to the API Implementations key, or the unchanged text if there is no such key</returns>
		private static string SpliceVendorListedUnderApiImplementation(string text)
		{
			// Find the api implementations key
			var apiImplementationIndex = text.ToUpperInvariant().IndexOf("APIIMPLEMENTATIONS", StringComparison.Ordinal);

			// If the key is absent, the whole section text is treated as the vendor list.
			var splicedVendorList = text;
			if (apiImplementationIndex >= 0)
			{
				// Move past the api implementations key
				apiImplementationIndex += "APIIMPLEMENTATIONS".Length;

				// Navigate past any whitespaces (i.e. the initial character past APIImplementation is based on the parser being used, so find the actual equal sign)
				while (apiImplementationIndex < text.Length && char.IsWhiteSpace(text[apiImplementationIndex]))
				{
					apiImplementationIndex++;
				}

				// The '=' is optional, so "APIImplementations A B" is also accepted.
				if (apiImplementationIndex < text.Length && text[apiImplementationIndex] == '=')
				{
					// Move past the equal sign
					apiImplementationIndex++;
				}

				// Move past any whitespaces again
				while (apiImplementationIndex < text.Length && char.IsWhiteSpace(text[apiImplementationIndex]))
				{
					apiImplementationIndex++;
				}

				// Get the rest of the vendor list past this index
				splicedVendorList = splicedVendorList.Substring(apiImplementationIndex);

				// Some vendor lists assign a vendor list amongst other key/value pairs too, so splice up to the first equal sign again
				apiImplementationIndex = splicedVendorList.IndexOf("=", StringComparison.Ordinal);
				// Cuts the text off at the next '='. Example: "A,B Other=x" becomes "A,B Other",
				// so the name of the next key is still included in the list.
				if (apiImplementationIndex >= 0)
				{
					splicedVendorList = splicedVendorList.Substring(0, apiImplementationIndex);
				}
			}

			return splicedVendorList;
		}

		/// <summary>
		/// Attempt to make the ini parser fault resistant by removing any excessive whitespaces
		/// </summary>
		/// <param name="text">The input text</param>
		/// <returns> The cleaned string </returns>
		private static string StripExcessiveWhitespace(string text)
		{
			// Get rid of excessive white space
			var excessiveWhiteSpaceRemoved = new StringBuilder(text.Length);

			// Runs of any whitespace, line breaks included, become a single space. Example: "a
			// \r\n b" becomes "a b".
			var previousCharWasWhitespace = false;

			foreach (var @char in text)
			{
				if (char.IsWhiteSpace(@char))
				{
					if (!previousCharWasWhitespace)
					{
						excessiveWhiteSpaceRemoved.Append(' ');
					}

					previousCharWasWhitespace = true;
				}
				else
				{
					excessiveWhiteSpaceRemoved.Append(@char);

					previousCharWasWhitespace = false;
				}
			}

			return excessiveWhiteSpaceRemoved.ToString();
		}

		/// <summary>
		/// Parses an ini into its respective sections
		/// </summary>
		/// <param name="text">The input text</param>
		/// <returns>A dictionary of section key value pairs</returns>
		private static Dictionary<string, string> GetIniSections(string text)
		{
			// Now loop through the document building up sections and key values
			var allSections = new Dictionary<string, string>();
			// Text that comes before the first '[' is stored under the empty key.
			var currentSection = string.Empty;
			var readingSectionName = false;
			StringBuilder sectionName = null;
			var textSection = new StringBuilder();

			foreach (var @char in text)
			{
				if (readingSectionName)
				{
					// If reading session name, check for ]
					if (@char == ']')
					{
						readingSectionName = false;

						// Section names are stored trimmed and in upper case, wrapped in brackets,
						// so lookups do not depend on case.
						currentSection = GetUpperCaseSectionName(sectionName.ToString());
					}
					else
					{
						// Else continue to build the section name
						sectionName.Append(@char);
					}

					// Done
					continue;
				}

				// Looking for a start to a section name
				if (@char == '[')
				{
					// Ends the text collected for the previous section before a new section name
					// starts.
					AddTextSection(allSections, currentSection, textSection.ToString());

					// Begin collecting more text (reset what we're collecting)
					textSection = new StringBuilder();

					// New section name
					sectionName = new StringBuilder(20);

					// Start looking for ]
					readingSectionName = true;
				}
				else
				{
					// Else just add the value
					textSection.Append(@char);
				}
			}

			// If there's anything left
			if (!readingSectionName)
			{
				// If the file ends inside an unclosed '[', the partial name and any text after it
				// are dropped.
				AddTextSection(allSections, currentSection, textSection.ToString());
			}

			return allSections;
		}

		private static void AddTextSection(IDictionary<string, string> sections, string sectionName, string text)
		{
			// Sections that contain only whitespace are never added, so empty sections are not
			// found by TryGetValue.
			if (text.Trim().Length == 0)
			{
				return;
			}

			// Update the dictionary (append if the key already exists, otherwise add)
			if (sections.TryGetValue(sectionName, out var currentText))
			{
				// A section header that appears more than once has its text joined with a space,
				// so the later header does not replace the earlier one.
				text = currentText + " " + text;
			}

			sections[sectionName] = text;
		}

		private static string GetUpperCaseSectionName(string text)
		{
			return '[' + text.Trim().ToUpperInvariant() + ']';
		}
	}

	/// <summary>
	/// A construct to describe the file locations of matching RP1210 API Implementation ini and dll vendor files
	/// </summary>
	public class VendorFiles
	{
		/// <summary>
		/// An equality comparer
		/// </summary>
		public static IEqualityComparer<VendorFiles> EqualityComparer { get; } = new VendorFilesEqualityComparer();

		/// <summary>
		/// Neither path is checked for null, but the equality comparer requires both to be
		/// non-null.
		/// </summary>
		public VendorFiles(string vendorIniFilename, string driverDllFilename)
		{
			VendorIniFilename = vendorIniFilename;
			DriverDllFilename = driverDllFilename;
		}

		/// <summary>
		/// The vendor ini filename
		/// </summary>
		public string VendorIniFilename { get; }
		
		public string DriverDllFilename { get; }

		public VendorIniFiles.VendorInformation VendorInformation
		{
			get
			{
				// Parsed on first access and then cached; this check is not thread-safe, so two
				// threads may each parse the file.
				if (_vendorInformation == null)
				{
					_vendorInformation = new VendorIniFiles.VendorInformation();
					_vendorInformation.ParseIniText(VendorIniFilename);
				}

				return _vendorInformation;
			}
		}

		private VendorIniFiles.VendorInformation _vendorInformation;
	}
}
