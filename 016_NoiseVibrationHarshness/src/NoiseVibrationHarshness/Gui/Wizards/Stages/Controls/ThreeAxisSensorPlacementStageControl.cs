using System.Drawing;
using System.Windows.Forms;

namespace NoiseVibrationHarshness.Gui.Wizards.Stages.Controls
{
    /// <summary>
    /// Sensor placement step content for the three-axis sensor: the sensor's picture, enlarged in a
    /// <see cref="SensorPlacementPopup"/> when clicked.
    /// </summary>
    public class ThreeAxisSensorPlacementStageControl : UserControl
    {
        public ThreeAxisSensorPlacementStageControl()
        {
            var picture = new PictureBox
            {
                Image = Properties.Resources.Ta143Icon,
                SizeMode = PictureBoxSizeMode.Zoom,
                Dock = DockStyle.Fill,
                Cursor = Cursors.Hand
            };
            picture.Click += (sender, e) =>
            {
                var popup = new SensorPlacementPopup();
                popup.SetSensorImage(true, false);
                popup.ShowAt(FindForm(), picture.PointToScreen(new Point(picture.Width / 2, 0)));
            };
            Controls.Add(picture);
            Dock = DockStyle.Fill;
        }
    }
}
