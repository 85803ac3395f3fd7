/*
 * Drives the vehicle details view models through a save. A field reported as a mistake blocks the
 * save and leaves the shared session untouched. The corrected save copies the details into the
 * session and adds them to a recent-vehicles list kept in a settings file inside a temporary
 * folder. The file also checks the two-way engine capacity conversion and waiving the extended
 * model's required fields.
 */
using System.Globalization;
using Velbebex.GarraRio.FileHandling;
using Velbebex.ViewModels.Settings;
using Velbebex.ViewModels.VehicleDetails;
using Xunit;

namespace Velbebex.GarraRio.Tests.VehicleDetails
{
    public class VehicleDetailsTests
    {
        [Fact]
        public void AMalformedVinIsAMistakeThatStopsTheSave_TheCorrectedDetailsGoIntoTheSessionAndTheRecentVehicles()
        {
            using (var folder = new TempFolder())
            {
                var session = new VehicleDetailsPropertiesViewModel();
                // Without the VCDS flag or feature the program shows the plain vehicle details.
                var details = Assert.IsType<VehicleDetailsViewModel>(VehicleDetailsViewModel.Create(session, new SettingsStore(folder.File("GarraRio.Settings"))));

                details.Properties.Make = "Skoda";
                // This VIN differs from the accepted one below only in letter case and its tenth
                // character, and the test expects it to be the sole mistake.
                details.Properties.VehicleId = "tmbjj7ne0i0123456";
                Assert.Equal(new[] { "VehicleId" }, details.Mistakes);
                details.SaveCommand.Execute(null);
                Assert.False(details.Saved);
                // The failed save copied nothing, so the session's make is still empty although
                // the form's make is Skoda.
                Assert.Equal(string.Empty, session.Make);

                details.Properties.VehicleId = "TMBJJ7NE0K0123456";
                details.SaveCommand.Execute(null);

                Assert.True(details.Saved);
                Assert.Equal("Skoda", session.Make);
                Assert.Equal("TMBJJ7NE0K0123456", session.VehicleId);
                var settings = new FileSettings();
                session.Write(settings);
                Assert.Equal("TMBJJ7NE0K0123456", settings.GetString("Vehicle.VehicleId", null));

                // A second model on a fresh session but the same settings file finds the saved
                // vehicle as its single recent entry, as on the next program start.
                var nextStart = new VehicleDetailsViewModel(new VehicleDetailsPropertiesViewModel(), new SettingsStore(folder.File("GarraRio.Settings")));
                var recent = Assert.Single(nextStart.RecentVehicles);
                nextStart.UseRecentVehicle.Execute(recent);
                Assert.Equal("TMBJJ7NE0K0123456", nextStart.Properties.VehicleId);
                Assert.Equal("Skoda", nextStart.Properties.Make);
            }
        }

        [Fact]
        public void EngineCapacity_LitresAndCubicInchesKeepInStep_AndANonNumberIsAMistake()
        {
            var properties = new VehicleDetailsPropertiesViewModel();
            // 2.0 litres at 61.0237 cubic inches per litre is 122.047, shown rounded to two places
            // as 122.05.
            properties.EngineCapacityLitres = (2.0).ToString(CultureInfo.CurrentCulture);
            Assert.Equal((122.05).ToString(CultureInfo.CurrentCulture), properties.EngineCapacityCubicInches);

            properties.EngineCapacityCubicInches = "three hundred";
            Assert.Contains("EngineCapacityCubicInches", properties.InvalidFields);
            // A non-number is flagged and blanks the other unit instead of keeping a stale value.
            Assert.Equal(string.Empty, properties.EngineCapacityLitres);
        }

        [Fact]
        public void ExtendedDetails_TheRecordsFieldsAreRequiredWhileValidationIsOn()
        {
            using (var folder = new TempFolder())
            {
                var details = new ExtendedVehicleDetailsViewModel(new VehicleDetailsPropertiesViewModel(), new SettingsStore(folder.File("GarraRio.Settings")));
                foreach (var field in ExtendedVehicleDetailsViewModel.RecordFields)
                    details.Properties[field] = "1";
                // A single space after every record field got "1" leaves DTC as the only mistake,
                // so whitespace counts as missing.
                details.Properties["DTC"] = " ";

                Assert.Equal(new[] { "DTC" }, details.Mistakes);
                details.SaveCommand.Execute(null);
                Assert.False(details.Saved);

                details.IsValidationRequired = false;
                details.SaveCommand.Execute(null);
                Assert.True(details.Saved);
            }
        }
    }
}
