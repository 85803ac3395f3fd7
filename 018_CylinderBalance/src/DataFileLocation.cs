/*
 * Builds the path of CylinderBalance.data inside ApplicationPaths.LocalUserData, and recomputes it
 * on every read.
 */
using Velbebex;
using Velbebex.Common;
using Velbebex.Common.Preferences;
using System.IO;

static class DataFileLocation
{
	private const string DataFileName = "CylinderBalance.data";

	public static string DataFilePath
	{
		get { return Path.Combine(ApplicationPaths.LocalUserData, DataFileName); }
	}
}
