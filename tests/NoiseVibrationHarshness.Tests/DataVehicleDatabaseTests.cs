using System;
using System.IO;
using System.Linq;
using NoiseVibrationHarshness.DataTypes;
using NoiseVibrationHarshness.VehicleDetails;
using NoiseVibrationHarshness.Vibrations;
using Xunit;

namespace NoiseVibrationHarshness.Tests
{
    /// <summary>
    /// The NVH vehicle database: the powertrains a user keeps are written to SpecialUserDatabase.xml in the
    /// user data folder and read back when the plug-in starts.
    /// </summary>
    public class DataVehicleDatabaseTests
    {
        public DataVehicleDatabaseTests()
        {
            // LocalApplicationData (the user data folder) under Mono.
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Path.Combine(Path.GetTempPath(), "nvh-data-" + Guid.NewGuid().ToString("N")));
        }

        [Fact]
        public void PowertrainsSavedToTheUserDatabaseAreLoadedBack()
        {
            var lookup = new TireCorrectionFactorsLookup(1.03);
            var saved = new PowertrainCollection();
            saved.Add(new Powertrain(new Model("Ford", "Focus", "C346"),
                new Engine("M9DA", EngineType.Diesel, 4, EngineConfiguration.Stright),
                new Transmission(new[] { 3.73, 2.05, 1.36, 1.03, 0.82 }, new[] { 3.82, 0, 0, 0 }, "B6", TransmissionGearType.Manual),
                Tire.Create("205/55R16", lookup), Tire.Create("225/45R17", lookup)));
            saved.SaveXml();

            var loaded = new PowertrainCollection();
            loaded.Load(lookup);

            Assert.Equal(new[] { "Ford" }, loaded.GetMakes());
            var powertrain = loaded.Find("Ford", "Focus", "C346", "M9DA", "B6");
            Assert.NotNull(powertrain);
            Assert.Equal(EngineType.Diesel, powertrain.Engine.Type);
            Assert.Equal(4, powertrain.Engine.CylinderCount);
            Assert.Equal(new[] { 3.73, 2.05, 1.36, 1.03, 0.82 }, powertrain.Transmission.GearRatios);
            Assert.Equal(3.82, powertrain.Transmission.FinalDriveRatio1to4);
            Assert.Equal(new[] { 205, 55 }, new[] { powertrain.FrontTire.Width, powertrain.FrontTire.Profile });
            Assert.Equal(new[] { 225, 45 }, new[] { powertrain.RearTire.Width, powertrain.RearTire.Profile });
        }

        /// <summary>
        /// A variant chosen at the wizard's vehicle step or in the vehicle editor (an engine other than the first
        /// listed for the model code) shows in the other's engine and transmission selections, and the powertrain keeps it.
        /// </summary>
        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void AnEngineChosenAtOneVehicleSelectionShowsInTheOther(bool atTheWizardsVehicleStep)
        {
            AnalysisServices.Register();
            var lookup = new TireCorrectionFactorsLookup(1.03);
            var database = new PowertrainCollection();
            foreach (var (engine, gearbox) in new[] { ("M9DA", "B6"), ("T1DA", "MTX75") })
                database.Add(new Powertrain(new Model("Ford", "Focus", "C346"), new Engine(engine, EngineType.Diesel, 4, EngineConfiguration.Stright),
                    new Transmission(new[] { 3.73, 2.05, 1.36, 1.03, 0.82 }, new[] { 3.82, 0, 0, 0 }, gearbox, TransmissionGearType.Manual),
                    Tire.Create("205/55R16", lookup), Tire.Create("205/55R16", lookup)));
            // The editor writes tyre sizes into the saved user database.
            database.SaveXml();
            var powertrain = new Powertrain(lookup);
            powertrain.CopyFrom(database[0]);
            var editor = new VehicleSelectionViewModel(database, powertrain, new NoiseVibrationHarshness.VibrationSettings.VibrationSettings(new AftermarketFeatures()));

            if (atTheWizardsVehicleStep)
                editor.VehicleInformation.SelectedEngineCode = "T1DA";
            else
                editor.SelectedEngineCode = "T1DA";

            Assert.Equal(new[] { "T1DA", "MTX75" }, new[] { editor.SelectedEngineCode, editor.SelectedTransmissionCode });
            Assert.Equal(new[] { "T1DA", "MTX75" }, new[] { editor.VehicleInformation.SelectedEngineCode, editor.VehicleInformation.SelectedTransmissionCode });
            Assert.Equal(new[] { "T1DA", "MTX75" }, new[] { powertrain.Engine.Code, powertrain.Transmission.Code });
        }

        /// <summary>
        /// First start: with no SpecialUserDatabase.xml the collection is built from the spreadsheets (the master
        /// resource and the user's NVHdatabase_UserV2.xls; neither is present here, so the loader's
        /// file-not-found path gives none) plus the default powertrain, and saved for the next start.
        /// </summary>
        [Fact]
        public void WithoutAUserDatabaseTheDefaultPowertrainIsSavedForTheNextStart()
        {
            var lookup = new TireCorrectionFactorsLookup(1.03);
            var first = new PowertrainCollection();
            first.Load(lookup);

            Assert.Equal(new[] { "None" }, first.GetMakes());
            Assert.True(File.Exists(NoiseVibrationHarshness.Gui.NVHDatabase.UserPath.ShardUserDatabaseFilename));
            var next = new PowertrainCollection();
            next.Load(lookup);
            Assert.Equal("None", Assert.Single(next).Model.Make);
        }

        /// <summary>
        /// The user's spreadsheet NVHdatabase_UserV2.xls in the personal folder, read where Jet OLEDB does not
        /// run. Run as a process of its own with HOME (the personal folder under Mono) set to a fresh folder.
        /// </summary>
        [Fact]
        public void PowertrainsAreReadFromTheUserSpreadsheet()
        {
            var home = Path.Combine(Path.GetTempPath(), "nvh-home-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(home);
            var output = DataEntryProgram.Run(start =>
            {
                start.WorkingDirectory = home;
                start.EnvironmentVariables["HOME"] = home;
                start.EnvironmentVariables["XDG_DATA_HOME"] = home;
            }, "xls-database");

            Assert.Equal(new[]
            {
                "Focus 1.6 TDCi Hatch|T1DA Diesel 4 Stright|MTX75 Manual 3.58,1.93,1.28,0.95,0.76 4.06|205/55R16",
                // A blank (merged) model and version cell takes the row above's.
                "Focus 1.6 TDCi Estate|G8DA Petrol 6 VConfiguration|6F35 Automatic 4.15,2.37,1.56,1.16,0.86,0.69 3.39|215/50R17",
            }, output);
        }

        /// <summary>Writes the user spreadsheet and loads it (in the process <see cref="PowertrainsAreReadFromTheUserSpreadsheet"/> starts).</summary>
        internal static string[] LoadUserSpreadsheet()
        {
            object[] header = Enumerable.Range(1, 25).Select(c => (object)("Column " + c)).ToArray();
            object[] skipped = new object[25];
            object[] hatch = { "Focus", "1.6 TDCi", "Hatch", null, null, "T1DA", "Diesel", "I4", null, "MTX75", "5-speed manual",
                3.58, 1.93, 1.28, 0.95, 0.76, null, null, null, 4.06, null, null, null, "205/55R16", "205/55R16" };
            object[] estate = { null, null, "Estate", null, null, "G8DA", "Petrol", "V6", null, "6F35", "6-speed Auto",
                4.15, 2.37, 1.56, 1.16, 0.86, 0.69, null, null, 3.39, null, null, null, "215/50R17", "215/50R17" };
            Directory.CreateDirectory(Path.GetDirectoryName(NoiseVibrationHarshness.Gui.NVHDatabase.UserPath.UserDatabasePath));
            Workbook.Write(NoiseVibrationHarshness.Gui.NVHDatabase.UserPath.UserDatabasePath, "NVH model database",
                header, skipped, skipped, skipped, hatch, estate);

            var culture = System.Globalization.CultureInfo.InvariantCulture;
            return PowertrainCollectionLoader.Load(new TireCorrectionFactorsLookup(1.03)).Select(p =>
                $"{p.Model.Make} {p.Model.Name} {p.Model.Code}|{p.Engine.Code} {p.Engine.Type} {p.Engine.CylinderCount} {p.Engine.Configuration}|" +
                $"{p.Transmission.Code} {p.Transmission.GearType} {string.Join(",", p.Transmission.GearRatios.Select(r => r.ToString(culture)))} " +
                $"{p.Transmission.FinalDriveRatio1to4.ToString(culture)}|{p.FrontTire}").ToArray();
        }

        /// <summary>
        /// A one-sheet workbook in the Office Open XML layout (the spreadsheet reader tells the layout from the
        /// content, not from the .xls name); numbers as numbers, text as inline strings, null as an empty cell.
        /// </summary>
        private static class Workbook
        {
            public static void Write(string path, string sheet, params object[][] rows)
            {
                string Cell(int row, int column, object value)
                {
                    var reference = (char)('A' + column) + row.ToString();
                    return value is double number
                        ? $"<c r=\"{reference}\"><v>{number.ToString(System.Globalization.CultureInfo.InvariantCulture)}</v></c>"
                        : $"<c r=\"{reference}\" t=\"inlineStr\"><is><t>{System.Security.SecurityElement.Escape((string)value)}</t></is></c>";
                }
                var sheetData = string.Concat(rows.Select((cells, r) => $"<row r=\"{r + 1}\">" +
                    string.Concat(cells.Select((v, c) => v == null ? "" : Cell(r + 1, c, v))) + "</row>"));
                const string main = "http://schemas.openxmlformats.org/spreadsheetml/2006/main";
                const string rel = "http://schemas.openxmlformats.org/officeDocument/2006/relationships";
                var parts = new[]
                {
                    ("[Content_Types].xml", "<Types xmlns=\"http://schemas.openxmlformats.org/package/2006/content-types\">" +
                        "<Default Extension=\"rels\" ContentType=\"application/vnd.openxmlformats-package.relationships+xml\"/>" +
                        "<Default Extension=\"xml\" ContentType=\"application/xml\"/>" +
                        "<Override PartName=\"/xl/workbook.xml\" ContentType=\"application/vnd.openxmlformats-officedocument.spreadsheetml.sheet.main+xml\"/>" +
                        "<Override PartName=\"/xl/worksheets/sheet1.xml\" ContentType=\"application/vnd.openxmlformats-officedocument.spreadsheetml.worksheet+xml\"/></Types>"),
                    ("_rels/.rels", "<Relationships xmlns=\"http://schemas.openxmlformats.org/package/2006/relationships\">" +
                        $"<Relationship Id=\"rId1\" Type=\"{rel}/officeDocument\" Target=\"xl/workbook.xml\"/></Relationships>"),
                    ("xl/workbook.xml", $"<workbook xmlns=\"{main}\" xmlns:r=\"{rel}\"><sheets><sheet name=\"{sheet}\" sheetId=\"1\" r:id=\"rId1\"/></sheets></workbook>"),
                    ("xl/_rels/workbook.xml.rels", "<Relationships xmlns=\"http://schemas.openxmlformats.org/package/2006/relationships\">" +
                        $"<Relationship Id=\"rId1\" Type=\"{rel}/worksheet\" Target=\"worksheets/sheet1.xml\"/></Relationships>"),
                    ("xl/worksheets/sheet1.xml", $"<worksheet xmlns=\"{main}\"><sheetData>{sheetData}</sheetData></worksheet>"),
                };
                using (var zip = new ICSharpCode.SharpZipLib.Zip.ZipOutputStream(File.Create(path)))
                {
                    foreach (var (name, xml) in parts)
                    {
                        zip.PutNextEntry(new ICSharpCode.SharpZipLib.Zip.ZipEntry(name));
                        var bytes = System.Text.Encoding.UTF8.GetBytes(xml);
                        zip.Write(bytes, 0, bytes.Length);
                    }
                }
            }
        }
    }
}
