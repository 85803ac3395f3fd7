namespace Velbebex.Drivers
{
    using System;

    /// <summary>
    /// Helpers shared by the driver wrappers.
    /// </summary>
    public static class DriverTools
    {
        /// <summary>
        /// Gets the platform-specific file name of a driver library.
        /// </summary>
        /// <param name="baseName">The base name of the library.</param>
        public static string FindLibrary(string baseName)
        {
            // Mono reports Unix on Linux, where a native library named "ps3000" is looked up as
            // "libps3000.so".
            if (Environment.OSVersion.Platform == PlatformID.Unix)
                return "lib" + baseName + ".so";
            return baseName + ".dll";
        }

        /// <summary>
        /// Parses a version string reported by a driver.
        /// </summary>
        /// <param name="versionString">The version string, possibly comma separated.</param>
        public static Version ParseVersionString(string versionString)
        {
            return new Version(versionString.Replace(',', '.').Replace("debug", ""));
        }
    }
}
