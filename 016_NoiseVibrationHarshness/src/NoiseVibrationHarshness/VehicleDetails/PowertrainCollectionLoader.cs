/*
 * Builds the list of powertrains from two spreadsheet workbooks: a master workbook embedded as the
 * resource "NVHdatabase_master" and a per-user workbook at UserPath.UserDatabasePath. The static
 * constructor first copies a blank workbook to the user path when none exists, so Load can read
 * it. Each workbook is read into a DataSet, through Jet OLEDB or under Mono through
 * ExcelDataReader. Each row is then turned into a Powertrain from fixed column positions.
 * ComputeHash fingerprints the extracted master workbook so callers can tell one master from
 * another.
 */
using MelnoZa.Common.Security;
using NoiseVibrationHarshness.DataTypes;
using NoiseVibrationHarshness.Gui.NVHDatabase;
using NoiseVibrationHarshness.Properties;
using NoiseVibrationHarshness.Vibrations;
using Velbebex.Common;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;
using System.IO;
using System.Security.Cryptography;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace NoiseVibrationHarshness.VehicleDetails
{
    public class PowertrainCollectionLoader
    {
        /// <summary>
        /// Zero-based column positions in the sheet. Columns 3, 4 and 8 are not read, gear ratios
        /// sit in 11 to 18, and final drive ratios sit in 19 to 22.
        /// </summary>
        private const int MODEL_Start_Index = 0;
        private const int VERSION_Start_Index = 1;
        private const int STYLE_Start_Index = 2;
        private const int ENGINE_Start_Index = 5;
        private const int ENGINETYPE_Start_Index = 6;
        private const int ENGINECONFIG_Start_Index = 7;
        private const int measuredModel1_Start_Index = 9;
        private const int TRANSTYPE_Start_Index = 10;
        private const int firstGearRatioIndex = 11;
        /// <summary>
        /// ReadAccessDatabase completes this with the sheet name; the Mono path does not use the
        /// query.
        /// </summary>
        private const string Query_String = "SELECT * FROM";
        private const int finalDriveRatio1Index = 19;
        private const int finalDriveRatio2Index = 20;
        private const int finalDriveRatio3Index = 21;
        private const int finalDriveRatio4Index = 22;
        private const int firstTireIndex = 23;
        private const int secondTireIndex = 24;
        private static readonly Regex transMatchCVT;
        private static readonly Regex transMatchHybrid;
        private static readonly Regex transMatchAuto;

        /// <summary>
        /// Runs once before the first use of the class, so the user workbook is in place before
        /// Load reads it. A failure there is only traced.
        /// </summary>
        static PowertrainCollectionLoader()
        {
            transMatchCVT = new Regex("(CVT)", RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.Singleline);
            transMatchHybrid = new Regex("(Hybrid)", RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.Singleline);
            // Matching is case-insensitive and may occur anywhere in the text, so "A/T", "Auto"
            // and "Automatic" all match.
            transMatchAuto = new Regex("(A/T)|(Auto)", RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.Singleline);
            InstallUserDatabase();
        }

        /// <summary>
        /// Master rows come first, then user rows. A missing source is skipped, and the result is
        /// an empty array when both are missing. Only user rows show a message box when rejected.
        /// </summary>
        public static IPowertrain[] Load(TireCorrectionFactorsLookup tireCorrectionFactorsLookup)
        {
            List<IPowertrain> powertrainList = new List<IPowertrain>();
            // Each call writes the resource to a new temp file; null means the resource is absent.
            string masterSourceTmpPath = GetMasterSourceTmpPath();
            DataSet masterPowertrains = null;
            if (masterSourceTmpPath != null)
                masterPowertrains = ReadAccessDatabase(Query_String, masterSourceTmpPath);
            // The user workbook is read on every call; a missing file is traced and gives null.
            DataSet powertrainsFromDatabase = ReadAccessDatabase(Query_String, UserPath.UserDatabasePath);
            if (masterPowertrains != null)
                powertrainList.AddRange(GetPowertainsFromDatabase(masterPowertrains, false, tireCorrectionFactorsLookup));
            if (powertrainsFromDatabase != null)
                powertrainList.AddRange(GetPowertainsFromDatabase(powertrainsFromDatabase, true, tireCorrectionFactorsLookup));
            return powertrainList.ToArray();
        }

        /// <summary>
        /// Returns the first four bytes of the MD5 digest of the extracted master workbook as an
        /// int, in BitConverter's byte order. It returns -1 when there is no master resource,
        /// because File.Exists gives false for a null path.
        /// </summary>
        public static int ComputeHash()
        {
            string masterSourceTmpPath = GetMasterSourceTmpPath();
            if (File.Exists(masterSourceTmpPath))
            {
                using (FileStream inputStream = File.OpenRead(masterSourceTmpPath))
                {
                    using (HashAlgorithm hashAlgorithm = MD5.Create())
                        return BitConverter.ToInt32(hashAlgorithm.ComputeHash(inputStream), 0);
                }
            }
            return -1;
        }

        private static void InstallUserDatabase()
        {
            try
            {
                FileInfo userFileInfo = new FileInfo(UserPath.UserDatabasePath);
                if (!userFileInfo.Exists)
                {
                    // Creates the missing folder first, because File.Copy does not create
                    // directories.
                    if (userFileInfo.Directory != null && !userFileInfo.Directory.Exists)
                        userFileInfo.Directory.Create();
                    // The blank workbook is written to a temp file and copied from there. An
                    // existing user file is never overwritten.
                    File.Copy(GetDatabaseTmpPath(), UserPath.UserDatabasePath);
                }
            }
            catch (Exception ex)
            {
                Tracer.WriteException(ex);
            }
        }

        private static string SaveToTmpFile(byte[] data)
        {
            // GetTempFileName creates an empty file, which FileMode.Create then truncates and
            // fills.
            string tempFileName = Path.GetTempFileName();
            using (BinaryWriter binaryWriter = new BinaryWriter(File.Open(tempFileName, FileMode.Create)))
                binaryWriter.Write(data);
            return tempFileName;
        }

        private static string GetMasterSourceTmpPath()
        {
            byte[] resourceArray = AppResources.GetResourceArray("NVHdatabase_master");
            if (resourceArray != null)
                return SaveToTmpFile(resourceArray);
            return null;
        }

        private static string GetDatabaseTmpPath()
        {
            return SaveToTmpFile(Resources.NvhDatabaseMasterBlank);
        }

        private static DataSet ReadAccessDatabase(string query, string filename)
        {
            Tracer.WriteLine(System.Diagnostics.TraceLevel.Info, "Tracer Attempting to Load " + filename, true);
            if (!File.Exists(filename))
            {
                Tracer.WriteLine(System.Diagnostics.TraceLevel.Info, "NVHDatabase::Load Failed File not Found", true);
                return null;
            }
            Tracer.WriteLine(System.Diagnostics.TraceLevel.Info, "Loading Database file " + filename, true);
            // Jet OLEDB is Windows-only: Mono's OleDbConnection.Open throws NotImplementedException and its
            // finalizer then ends the process, so there the same sheet is read with ExcelDataReader.
            if (Type.GetType("Mono.Runtime") != null)
                return ReadWorkbook(filename);
            // IMEX=1 reads mixed-type columns as text and HDR=Yes takes the first row as column
            // names. The filename goes into the string as it is, without quoting.
            string connectionString = "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + filename + ";Extended Properties = 'Excel 8.0;IMEX = 1;HDR=Yes;'";
            Tracer.WriteLine(System.Diagnostics.TraceLevel.Info, "Connection String = " + connectionString, true);
            OleDbConnection connection = new OleDbConnection(connectionString);
            try
            {
                connection.Open();
                // The trailing $ addresses the worksheet named "NVH model database" as a table.
                OleDbCommand selectCommand = new OleDbCommand(query + " [NVH model database$]", connection);
                OleDbDataAdapter oleDbDataAdapter = new OleDbDataAdapter();
                oleDbDataAdapter.SelectCommand = selectCommand;
                DataSet dataSet = new DataSet();
                oleDbDataAdapter.Fill(dataSet);
                return dataSet;
            }
            catch (OleDbException ex)
            {
                // Only OleDbException is caught here. Other exceptions pass to the caller after
                // the finally block closes the connection.
                Tracer.WriteLine(System.Diagnostics.TraceLevel.Info, "NVHDatabase::Load Failed db exception", true);
                Tracer.WriteException(System.Diagnostics.TraceLevel.Error, "NVHDatabase::Load Failed, OleDbException thrown.", ex, true);
            }
            finally
            {
                connection.Close();
            }
            return null;
        }

        /// <summary>
        /// The "NVH model database" sheet as the OLEDB query gives it: the first row holds the column names
        /// (HDR=Yes), numbers come as double, text as string and empty cells as DBNull. An unreadable file
        /// is traced and gives null, like an OleDbException.
        /// </summary>
        private static DataSet ReadWorkbook(string filename)
        {
            try
            {
                using (FileStream stream = File.Open(filename, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                using (ExcelDataReader.IExcelDataReader reader = ExcelDataReader.ExcelReaderFactory.CreateReader(stream))
                {
                    // Steps through the worksheets until it reaches the one with the expected
                    // name; a workbook without that sheet gives null.
                    while (reader.Name != "NVH model database")
                    {
                        if (!reader.NextResult())
                            return null;
                    }
                    DataTable table = new DataTable();
                    // Columns are named F1, F2 ... as Jet names them; the rows are read by position.
                    for (int i = 0; i < reader.FieldCount; i++)
                        table.Columns.Add("F" + (i + 1), typeof(object));
                    // The first row holds the column names (HDR=Yes).
                    reader.Read();
                    // Cells the reader returns as null become DBNull, so the type checks in
                    // GetPowertainsFromDatabase treat them as blank, just as with OLEDB.
                    while (reader.Read())
                    {
                        object[] values = new object[reader.FieldCount];
                        for (int i = 0; i < values.Length; i++)
                            values[i] = reader.GetValue(i) ?? DBNull.Value;
                        table.Rows.Add(values);
                    }
                    DataSet dataSet = new DataSet();
                    dataSet.Tables.Add(table);
                    return dataSet;
                }
            }
            catch (ExcelDataReader.Exceptions.ExcelReaderException ex)
            {
                Tracer.WriteException(System.Diagnostics.TraceLevel.Error, "NVHDatabase::Load Failed, workbook unreadable.", ex, true);
            }
            return null;
        }

        /// <summary>
        /// Reads the first table from row index 3 and builds one Powertrain per row whose engine
        /// cell is not empty. Rows whose transmission fails ValidateGearRatios are traced and
        /// dropped, and with displayTable set each dropped row also shows a message box. A null
        /// DataSet gives an empty array.
        /// </summary>
        private static IPowertrain[] GetPowertainsFromDatabase(DataSet ds, bool displayTable, TireCorrectionFactorsLookup tireCorrectionFactorsLookup)
        {
            Tracer.WriteLine(System.Diagnostics.TraceLevel.Info, "Populating NVH Database from DataSet", true);
            if (ds == null)
                return Array.Empty<IPowertrain>();
            List<IPowertrain> powertrainList = new List<IPowertrain>();
            string previousModel = string.Empty;
            string previousVersion = string.Empty;
            DataTable powertrainsTable = ds.Tables[0];
            // Starting at index 3 means the first three rows after the header row are never read.
            for (int rowIndex = 3; rowIndex < powertrainsTable.Rows.Count; ++rowIndex)
            {
                DataRow row = powertrainsTable.Rows[rowIndex];
                // Skipped rows leave previousModel and previousVersion unchanged, so a later blank
                // cell inherits from the last row that was read.
                if (!(row[ENGINE_Start_Index] is DBNull))
                {
                    // A blank (merged) model or version cell takes the value from the row above.
                    string model = row[MODEL_Start_Index] as string ?? previousModel;
                    string version = row[VERSION_Start_Index] as string ?? previousVersion;
                    // Example: rows ("A","1") then (blank,"2") give A/1 then A/2. A blank in the
                    // first read row gives an empty string.
                    previousModel = model;
                    previousVersion = version;
                    string style = row[STYLE_Start_Index] as string ?? Resources.NvhDatabaseUnknown;
                    string measuredModel1 = row[measuredModel1_Start_Index] as string ?? Resources.NvhDatabaseUnknown;
                    string transType = row[TRANSTYPE_Start_Index] as string ?? Resources.NvhDatabaseUnknown;
                    string engineCode = row[ENGINE_Start_Index] as string ?? Resources.NvhDatabaseUnknown;
                    string engineConfigText = row[ENGINECONFIG_Start_Index] as string ?? Resources.NvhDatabaseUnknown;
                    int cylinders;
                    // The characters after the first one give the cylinder count. "V6" yields 6
                    // and "I12" (three characters) yields 12. "V6T" parses "6T" and fails, giving
                    // 1. Empty or one-character text also gives 1.
                    if (engineConfigText == string.Empty || engineConfigText.Length < 2 || !int.TryParse(engineConfigText.Substring(1, engineConfigText.Length == 3 ? 2 : 1), out cylinders))
                        cylinders = 1;
                    // Only a leading v, compared case-insensitively in the current culture,
                    // selects the V layout; empty or any other text is straight.
                    EngineConfiguration engineConfiguration = engineConfigText == string.Empty ? EngineConfiguration.Stright : (engineConfigText.Substring(0, 1).Equals("v", StringComparison.CurrentCultureIgnoreCase) ? EngineConfiguration.VConfiguration : EngineConfiguration.Stright);
                    List<double> gr = new List<double>();
                    // Only numeric cells count, so a blank or text cell between ratios is skipped
                    // and the later ratios move down one place.
                    for(int i = firstGearRatioIndex; i < finalDriveRatio1Index; i++)
                    {
                        if (row[i] is double mVal)
                            gr.Add(mVal);
                    }
                    double[] gearRatios = gr.ToArray();
                    // There are always four final drive ratios; a non-numeric cell becomes 0.0.
                    double[] endGearRatios = new double[4] { row[finalDriveRatio1Index] is double grg1 ? grg1 : 0.0, row[finalDriveRatio2Index] is double grg2? grg2 : 0.0, row[finalDriveRatio3Index] is double grg3? grg3 : 0.0, row[finalDriveRatio4Index] is double grg4? grg4: 0.0 };
                    EngineType engineType;
                    // A missing or unparseable engine type falls back to Petrol. The parse is
                    // case-sensitive.
                    if (!(row[ENGINETYPE_Start_Index] is string engineTypeText) || !Enum.TryParse(engineTypeText, out engineType))
                        engineType = EngineType.Petrol;
                    TransmissionGearType transmissionGearType = GetTransmissionGearType(transType);
                    // A blank tire cell gives a default Tire that uses the same lookup.
                    Tire frontTire = row[firstTireIndex] is string frontTireText ? Tire.Create(frontTireText, tireCorrectionFactorsLookup) : new Tire(tireCorrectionFactorsLookup);
                    Tire rearTire = row[secondTireIndex] is string rearTireText ? Tire.Create(rearTireText, tireCorrectionFactorsLookup) : new Tire(tireCorrectionFactorsLookup);
                    IPowertrain powertrainEntry = new Powertrain(new Model(model, version, style), new Engine(engineCode, engineType, cylinders, engineConfiguration), new Transmission(gearRatios, endGearRatios, measuredModel1, transmissionGearType), frontTire, rearTire);
                    if (IsPowertainEntryValid(powertrainEntry))
                    {
                        powertrainList.Add(powertrainEntry);
                        // Skips the rejection trace and message box below.
                        continue;
                    }
                    Tracer.WriteLine(System.Diagnostics.TraceLevel.Info, string.Format("Rejecting powertrain entry, is has no gear ratios {0}", powertrainEntry), true);
                    if (displayTable)
                        MessageBox.Show(Resources.NvhDatabaseGearRatioError, Resources.NvhDatabaseLoadUserError, MessageBoxButtons.OK);
                }
            }
            return powertrainList.ToArray();
        }

        /// <summary>
        /// The checks run in this order, so text naming both CVT and Hybrid, or CVT and Auto,
        /// becomes CVT. Text that matches none of them is Manual.
        /// </summary>
        private static TransmissionGearType GetTransmissionGearType(string transType)
        {
            if (PowertrainCollectionLoader.transMatchCVT.IsMatch(transType))
                return TransmissionGearType.CVT;
            if (PowertrainCollectionLoader.transMatchHybrid.IsMatch(transType))
                return TransmissionGearType.Hybrid;
            if (PowertrainCollectionLoader.transMatchAuto.IsMatch(transType))
                return TransmissionGearType.Automatic;
            return TransmissionGearType.Manual;
        }

        private static bool IsPowertainEntryValid(IPowertrain powertrain)
        {
            // An empty result from ValidateGearRatios means valid; any other text rejects the
            // entry.
            return powertrain != null && powertrain.Transmission.ValidateGearRatios() == string.Empty;
        }
    }
}
