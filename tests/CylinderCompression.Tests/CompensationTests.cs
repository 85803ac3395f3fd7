using System.Windows.Forms;
using CylinderCompression.Analyser;
using CylinderCompression.CompensationSettings;
using Xunit;

namespace CylinderCompression.Tests
{
    /// <summary>
    /// The compensation popup (CompensationPopupControls shows CompensationValuesUI over the test's
    /// arguments): what is typed there is what the analysis compensates the sensor cylinder with
    /// (CompressionTestAnalyser.GetCompensationRatio of the arguments).
    /// </summary>
    public class CompensationTests
    {
        [Fact]
        public void PopupEdits_ChangeTheSensorCompensation()
        {
            var arguments = new CompressionTestArguments();
            double before = CompressionTestAnalyser.GetCompensationRatio(arguments.CylinderDisplacement, arguments.CompressionRatio, arguments.SensorVolume);
            var popup = new CompensationValuesUI(arguments);
            popup.UpdateValuesToScreen();
            popup.NumberOfCylinders = 4;

            ((CheckBox)popup.Controls["checkBoxUsePresureSensor"]).Checked = true;
            ((NumericUpDown)popup.Controls["numericalUpDownEngineCapacity"]).Value = 1600;
            ((NumericUpDown)popup.Controls["numericUpDownCompressionRatio"]).Value = 9;
            ((NumericUpDown)popup.Controls["unitNumericalUpDownSensorVolume"]).Value = 0.01m;

            Assert.True(arguments.UsePressureSensor);
            Assert.Equal(0.4, arguments.CylinderDisplacement, 6);
            Assert.Equal(9.0, arguments.CompressionRatio);
            Assert.Equal(0.01, arguments.SensorVolume);
            // 400 cc at 9:1 leaves 50 cc above the piston; a 10 cc sensor makes it 60 cc.
            double after = CompressionTestAnalyser.GetCompensationRatio(arguments.CylinderDisplacement, arguments.CompressionRatio, arguments.SensorVolume);
            Assert.Equal(1.2, after, 6);
            Assert.NotEqual(before, after);
        }
    }
}
