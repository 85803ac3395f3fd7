/*
 * Lists the configured NVH boxes as rows of a two-column table, each with a sensor-type picture
 * and a numbered label. Clicking a picture opens an enlarged placement popup. SetVibrationSettings
 * clears and rebuilds every row from the settings, so calling it again replaces the list rather
 * than adding to it.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using NoiseVibrationHarshness.VibrationSettings;
using NoiseVibrationHarshness.VibrationSettings.HardwareConfiguration;

namespace NoiseVibrationHarshness.Gui.Wizards.Stages.Controls
{
    /// <summary>
    /// Sensor placement step content for single and multiple sensor setups: one row per NVH box with
    /// the sensor's picture and name; clicking a picture shows it enlarged in a <see cref="SensorPlacementPopup"/>.
    /// </summary>
    public class SensorPlacementStageControl : UserControl
    {
        private readonly TableLayoutPanel _rows;

        public SensorPlacementStageControl()
        {
            _rows = new TableLayoutPanel { Dock = DockStyle.Fill, ColumnCount = 2, AutoScroll = true };
            Controls.Add(_rows);
            Dock = DockStyle.Fill;
        }

        internal void SetVibrationSettings(IVibrationSettings settings)
        {
            _rows.Controls.Clear();
            // Channels are numbered from 1 in the order the boxes are listed, so the third box
            // reads "3: " followed by its sensor name.
            int channel = 1;
            foreach (NvhBoxConfiguration box in settings.NvhHardwareConfiguration.NvhBoxConfigurations)
            {
                bool isMicrophone = box.Sensor.IsMicrophone;
                var picture = new PictureBox
                {
                    Image = isMicrophone ? Properties.Resources.Ta144Icon : Properties.Resources.Ta143Icon,
                    SizeMode = PictureBoxSizeMode.Zoom,
                    Size = new Size(48, 48),
                    Cursor = Cursors.Hand
                };
                // isMicrophone is a fresh local on each loop pass, so each picture's handler keeps
                // its own sensor type.
                picture.Click += (sender, e) => ShowPopup((Control)sender, isMicrophone);
                _rows.Controls.Add(picture);
                _rows.Controls.Add(new Label
                {
                    Text = string.Format("{0}: {1}", channel++, box.Sensor.Name),
                    AutoSize = true,
                    Anchor = AnchorStyles.Left
                });
            }
        }

        private static void ShowPopup(Control picture, bool isMicrophone)
        {
            var popup = new SensorPlacementPopup();
            popup.SetSensorImage(true, isMicrophone);
            // The popup opens at the picture's top-right corner, converted to screen coordinates,
            // and is given the form that holds the picture.
            popup.ShowAt(picture.FindForm(), picture.PointToScreen(new Point(picture.Width, 0)));
        }
    }
}
