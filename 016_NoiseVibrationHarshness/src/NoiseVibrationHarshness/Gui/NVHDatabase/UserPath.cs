/*
 * Builds fixed user-data file paths under two application base folders. The personal folder holds
 * the pulley data and the user database in a subfolder, and the local user data folder holds the
 * shared database and the custom settings.
 */
using Velbebex.Common.Preferences;
using System.IO;

namespace NoiseVibrationHarshness.Gui.NVHDatabase
{
    public static class UserPath
    {
        /// <summary>
        /// For example, this yields PersonalFolder\NVH_VehicleDatabase\NVHdatabase_UserV2.xls.
        /// </summary>
        internal static string UserDatabasePath => Path.Combine(UserPulleyDataFolder, NewUserDatabaseFilename);

        public static string UserPulleyDataPath => Path.Combine(UserPulleyDataFolder, PullyData);

        private static string UserPulleyDataFolder => Path.Combine(ApplicationPaths.PersonalFolder, VehicleDatabaseBasePath);

        /// <summary>
        /// Returns a full path under LocalUserData, not a bare file name.
        /// </summary>
        public static string ShardUserDatabaseFilename => Path.Combine(ApplicationPaths.LocalUserData, SharedUserDatabaseV2Filename);

        public static string CustomSettingsFilename => Path.Combine(ApplicationPaths.LocalUserData, CustomSettings);

        private const string NewUserDatabaseFilename = "NVHdatabase_UserV2.xls";

        private const string VehicleDatabaseBasePath = "NVH_VehicleDatabase";

        private const string PullyData = "pullyData.data";

        private const string SharedUserDatabaseV2Filename = "SpecialUserDatabase.xml";

        private const string CustomSettings = "CustomSettings.xml";
    }
}
