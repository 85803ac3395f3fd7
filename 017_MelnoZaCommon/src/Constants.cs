/*
 * Collects shared constants: dotted keys for program, unit, vehicle, test and user settings,
 * file-dialog filter strings, file extensions, library and help file names, and a default tire
 * correction factor. The filter strings follow the common file dialog format of
 * description|pattern pairs joined by |, with ; separating several patterns inside one pair.
 * Because these are const, each value is copied into any assembly that uses it when that assembly
 * is compiled, so changing one here takes effect there only after a rebuild. ImportExtensions is
 * static readonly instead and is read at run time.
 */
namespace MelnoZa.Common
{
    public static class Constants
    {
        public const string DefaultUsageStatsAddressId = "USAGE_STATS_ID_PLACEHOLDER";
        public const string DefaultBaseBatteryUploadUrl = "https://files.example";
        public const string KeyProgramOemGuid = "program.oemguid";
        public const string KeyProgramUseSound = "program.usesound";
        public const string KeyProgramMeasurementSystem = "program.measurementsystem";
        public const string KeyVehicleIdAntiTamperingHash = "program.executionid";
        public const string KeyUnitTemperature = "unit.temperature";
        public const string KeyUnitPressure = "unit.pressure";
        public const string KeyUnitRoadSpeed = "unit.roadspeed";
        public const string KeyVehicleMake = "vehicle.make";
        public const string KeyVehicleModel = "vehicle.model";
        public const string KeyVehicleEngine = "vehicle.engine";
        public const string KeyVehicleYear = "vehicle.year";
        public const string KeyVehicleId = "vehicle.id";
        public const string KeyVehicleVehicleIdCameFromObd = "vehicle.vehicleIdCameFromObd";
        public const string KeyVehicleEngineMake = "vehicle.engine.make";
        public const string KeyVehicleEngineName = "vehicle.engine.name";
        public const string KeyVehicleEngineCylinderCount = "vehicle.engine.cylindercount";
        public const string KeyVehicleEngineCylinderDisplacement = "vehicle.engine.cylinderdisplacement";
        public const string KeyVehicleEngineCompressionRatio = "vehicle.engine.compressionratio";
        public const string KeyTestNotes = "test.notes";
        public const string KeyPhaseOffset = "balance.Phase";
        public const string KeyPreferencesStart = "melnoza.preferences";
        public const string KeyPreferencesPrintingPaperSize = "printing.papersize";
        public const string KeyPreferencesUserMeasurementSystem = "user.measurementsystem";
        public const string KeyPreferencesUserLanguage = "user.language";
        public const string KeyPreferencesUserCompany = "user.company";
        public const string KeyPreferencesUserName = "user.name";
        public const string KeyPreferencesUserTelephone = "user.telephone";
        public const string KeyPreferencesUserAddress = "user.address";
        public const string KeyPreferencesUserLogoType = "user.logotype";
        public const string KeyPreferencesUserSaveDirectory = "user.savedirectory";
        public const string KeyPreferencesUSID = "usid";
        public const string KeyPreferencesUserShowSelectingNewTestWarning = "user.showselectingnewtestwarning__dnsad";
        public const string KeyPreferencesUserBatteryUploadApiUrl = "user.batteryuploadapiurl";
        public const string CaptionOemGuid = "OEM Guid";
        public const string FileFilterAllFiles = "All files (*.*)|*.*";
        public const string FileFilterDataSet = "Dataset (*.dsb)|*.dsb";
        public const string FileFilterSignal = "Signal (*.Signal)|*.Signal";
        public const string FileFilterSignals = "Signals (*.Signals)|*.Signals";
        /// <summary>
        /// Two patterns joined by ; in one pair, so a single dialog entry lists both .Signal and
        /// .Signals files.
        /// </summary>
        public const string FileFilterSignalAndSignals = "Signals (*.Signal;*.Signals)|*.Signal;*.Signals";
        /// <summary>
        /// GarraRio5 and GarraRio6 data use different extensions, .psd and .psdata, which match
        /// FileExtPSD and FileExtPSDATA below.
        /// </summary>
        public const string FileFilterGarraRio5Data = "GarraRio5 file (*.psd)|*.psd";
        public const string FileFilterGarraRio6Data = "GarraRio6 file (*.psdata)|*.psdata";
        public const string FileFilterCSV = "Comma separated values (*.csv)|*.csv";
        public const string FileFilterGarraRioExport = "GarraRio export (*.txt)|*.txt";
        public const string KeyPreferencesFilename = "MelnoZa.Preferences";
        public const string KeyVehicleLibraryFilename = "MelnoZa.Vehicles";
        public const string KeyVehicleVINLibraryFilename = "MelnoZa.Vehicles.Vin";
        /// <summary>
        /// The dialog's FilterIndex is 1-based and follows this pair order. For example, index 2
        /// selects the GarraRio5 entry. Reordering the pairs changes which filter an index
        /// means.
        /// </summary>
        public const string ImportDialogFilter = "Signals (*.Signal;*.Signals)|*.Signal;*.Signals|GarraRio5 file (*.psd)|*.psd|GarraRio6 file (*.psdata)|*.psdata|Comma separated values (*.csv)|*.csv|GarraRio export (*.txt)|*.txt|All files (*.*)|*.*|Dataset (*.dsb)|*.dsb";
        /// <summary>
        /// Holds a single pair, so the dialog offers just one filter choice; ExportDialogFilter
        /// below does the same for .Signals.
        /// </summary>
        public const string ExportDialogFilterOne = "Signal (*.Signal)|*.Signal";
        public const string ExportDialogFilter = "Signals (*.Signals)|*.Signals";
        public const string GarraRioTitle = "GarraRio";
        /// <summary>
        /// The Signal extension appears in three forms: lower-case with a dot, without a dot, and
        /// capitalised. Use the one whose case and dot match the comparison being made.
        /// </summary>
        public const string FileExtSignal = ".signal";
        public const string FileExtSignalWithoutDot = "signal";
        public const string FileExtSignalUpCase = ".Signal";
        public const string FileExtSignals = ".signals";
        public const string FileExtSignalsWithoutDot = "Signals";
        public const string FileExtSignalsUpCase = ".Signals";
        public const string FileExtPSD = ".psd";
        public const string FileExtPSDATA = ".psdata";
        public const string FileExtCSV = ".csv";
        public const string FileExtPDDATA = ".pddata";
        public const string ProjectId = "MelnoZa";
        public const string FileValidId = "MelnoZaFile";
        public const string FileDescription = "Test data";
        public const string HelpFileNameOld = "PD044.chm";
        /// <summary>
        /// Composite format string: string.Format(HelpFileName, "en") gives "pd.en.chm", the same
        /// text as HelpFileNameDefault.
        /// </summary>
        public const string HelpFileName = "pd.{0}.chm";
        public const string HelpFileNameDefault = "pd.en.chm";
        public const double BaseDefaultTireCorrectionFactor = 1.03; // 3%
        /// <summary>
        /// Entries are lower-case with a leading dot, so an ordinal, case-sensitive match against
        /// ".Signal" or ".PSD" finds nothing unless case is ignored or the extension is lowered
        /// first. The array is static readonly because arrays cannot be const. The reference is
        /// fixed, but its elements can still be replaced at run time.
        /// </summary>
        public static readonly string[] ImportExtensions = new string[] { FileExtSignal, FileExtSignals, FileExtPSD, FileExtPSDATA, ".txt", FileExtCSV, ".gz" };
    }
}
