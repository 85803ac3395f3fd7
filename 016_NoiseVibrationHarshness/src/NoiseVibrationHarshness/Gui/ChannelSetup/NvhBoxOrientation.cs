/*
 * Shows a borderless popup with no taskbar entry, listing one radio button per sensor orientation
 * with the current one already checked. The caller places it with Show(Point) and listens to
 * OrientationChanged. A click raises that event with the orientation stored in the button's Tag
 * and then hides the popup, so the same instance can be shown again.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using NoiseVibrationHarshness.VibrationSettings.HardwareConfiguration.Sensor;

// ReSharper disable once CheckNamespace
namespace NoiseVibrationHarshness.Gui.ChannelSetup
{
    /// <summary>
    /// Borderless popup beside an NVH box that offers the sensor orientations; choosing one reports it
    /// through <see cref="OrientationChanged"/> and closes the popup (the sibling of <see cref="NvhBoxNotes"/>).
    /// </summary>
    public class NvhBoxOrientation : Form
    {
        public NvhBoxOrientation(IEnumerable<SensorOrientationItem> items, SensorOrientation selected)
        {
            var panel = new FlowLayoutPanel
            {
                Dock = DockStyle.Fill,
                FlowDirection = FlowDirection.TopDown,
                AutoSize = true,
                AutoSizeMode = AutoSizeMode.GrowAndShrink,
                BorderStyle = BorderStyle.FixedSingle,
                Padding = new Padding(4)
            };
            foreach (SensorOrientationItem item in items)
            {
                // Radio buttons in the same panel uncheck each other automatically, so only one
                // orientation appears selected.
                var button = new RadioButton
                {
                    Text = item.Text,
                    Tag = item.SensorOrientation,
                    AutoSize = true,
                    Checked = item.SensorOrientation == selected
                };
                // The handler uses Click rather than CheckedChanged, so picking the orientation
                // that is already selected still reports it and closes the popup.
                button.Click += OnOrientationClick;
                panel.Controls.Add(button);
            }

            Controls.Add(panel);
            AutoSize = true;
            AutoSizeMode = AutoSizeMode.GrowAndShrink;
            ControlBox = false;
            FormBorderStyle = FormBorderStyle.None;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowIcon = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.Manual;
        }

        public event Action<SensorOrientation> OrientationChanged;

        public void Show(Point point)
        {
            // Location is honoured because StartPosition is Manual; for a top-level form the point
            // is in screen coordinates.
            Location = point;
            base.Show();
            Focus();
        }

        private void OnOrientationClick(object sender, EventArgs e)
        {
            // With no subscribers the popup still hides.
            OrientationChanged?.Invoke((SensorOrientation)((Control)sender).Tag);
            Hide();
        }
    }
}
