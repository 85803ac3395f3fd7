using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using NoiseVibrationHarshness.Gui.NVHDatabase;
using NoiseVibrationHarshness.Gui.NVHDatabase.ObdPidLibrary;
using Velbebex.Automotive.OBD.Commands;
using Xunit;

namespace NoiseVibrationHarshness.Tests
{
    /// <summary>
    /// The OBD PID library (Configure PIDs): a custom PID is added and edited through the add/edit dialog,
    /// exported to a .pdpid file and imported into another library, where a PID with the same number and
    /// formula is a conflict the user resolves.
    /// </summary>
    public class DataPidLibraryTests
    {
        private static IEnumerable<Control> All(Control parent) =>
            parent.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(All(c)));

        /// <summary>Fills the dialog's PID, description, formula and units (null keeps a field) and clicks OK; returns the PID it raised.</summary>
        private static ObdiiCustom Enter(IAddEditBehaviour behaviour, params string[] values)
        {
            using (var dialog = new AddEditPid(behaviour, null))
            {
                ObdiiCustom entered = null;
                dialog.AddPid += pid => entered = pid;
                dialog.Show();
                var boxes = All(dialog).OfType<TextBox>().ToArray();
                for (var i = 0; i < values.Length; i++)
                    boxes[i].Text = values[i] ?? boxes[i].Text;
                All(dialog).OfType<Button>().Single(b => b.Text == "OK").PerformClick();
                return entered;
            }
        }

        private static void Export(Stream stream, ObdiiCustom[] pids) =>
            typeof(ObdiiControllerPopUp).GetMethod("SaveToStream", BindingFlags.NonPublic | BindingFlags.Static)
                .Invoke(null, new object[] { stream, pids });

        [Fact]
        public void PidsAddedAndEditedAreExportedAndImportedWithTheConflictResolved()
        {
            var library = new List<ObdiiBase<double>>();
            var capturing = new List<ObdiiBase<double>>();

            var boost = Enter(new AddBehaviour(library, capturing), "0B", "Boost", "A*2", "kPa");
            library.Add(boost);
            // The same PID number and formula again is refused as a duplicate.
            Assert.Null(Enter(new AddBehaviour(library, capturing), "0B", "Boost again", "A * 2", "kPa"));
            // Editing starts from the PID's values; only the description is changed here.
            var edited = Enter(new EditBehaviour(boost, library, capturing), null, "Manifold pressure");
            library.Remove(boost);
            library.Add(edited);
            Assert.Equal(new object[] { (byte)0x0B, "Manifold pressure", "A*2" }, new object[] { edited.Pid, edited.Name, edited.Formula });

            var file = new MemoryStream();
            Export(file, library.Cast<ObdiiCustom>().ToArray());
            var imported = ObdiiPidDataImporter.LoadExportedPidLibrary(new MemoryStream(file.ToArray()), out var errors)
                .OfType<ObdiiCustom>().ToArray();
            Assert.Empty(errors);

            // Another user's library holds PID 0B with the same formula under another name.
            var otherLibrary = new List<ObdiiBase<double>> { new ObdiiCustom(0x0B, "A*2", "Boost", "kPa") };
            var importer = new ObdiiPidDataImporter(otherLibrary, new List<ObdiiBase<double>>());
            var conflicts = importer.GetPidImportConflicts(importer.FilterOutAnyPidsThatWouldConflictWithProtectedReadOnlyPids(imported));
            Assert.Equal(ExistingPidsLocation.Library, Assert.Single(conflicts).ExistingPidsLocation);

            conflicts[0].ReplaceWithPidFromExportFile = true;
            importer.ImportLoadedPidConfigurationData(imported, conflicts);

            Assert.Equal("Manifold pressure", ((ObdiiCustom)Assert.Single(otherLibrary)).Name);
        }
    }
}
