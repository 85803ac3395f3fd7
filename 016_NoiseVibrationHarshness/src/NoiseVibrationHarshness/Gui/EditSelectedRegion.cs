/*
 * Lets the user override RPM and road speed over a time region, each with a check box that enables
 * its numeric field. The dialog stores nothing itself. After it closes with OK, the caller reads
 * HasRpm and HasRoadSpeed to learn which overrides apply, and Rpm and RoadSpeed for their values.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace NoiseVibrationHarshness
{
    /// <summary>
    /// Dialog for a selected time region of a recording: the user may give a fixed RPM and/or road speed that
    /// replace the recorded values over the region.
    /// </summary>
    internal class EditSelectedRegion : Form
    {
        private readonly CheckBox _rpmCheckBox;
        private readonly NumericUpDown _rpm;
        private readonly CheckBox _roadSpeedCheckBox;
        private readonly NumericUpDown _roadSpeed;

        public EditSelectedRegion(double startTime, double duration)
        {
            Text = "Edit selected region";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            AutoSize = true;
            AutoSizeMode = AutoSizeMode.GrowAndShrink;

            var layout = new TableLayoutPanel { ColumnCount = 2, AutoSize = true, Dock = DockStyle.Fill, Padding = new Padding(8) };
            var region = new Label
            {
                Text = string.Format("Region from {0:F2} s to {1:F2} s", startTime, startTime + duration),
                AutoSize = true
            };
            layout.Controls.Add(region);
            // The heading spans both columns, so the check boxes and fields below line up in
            // pairs.
            layout.SetColumnSpan(region, 2);

            _rpmCheckBox = new CheckBox { Text = "RPM", AutoSize = true };
            // Whole RPM from 0 to 20000 in steps of 10, disabled until its box is checked.
            _rpm = new NumericUpDown { Maximum = 20000, Increment = 10, Enabled = false, Width = 90 };
            _rpmCheckBox.CheckedChanged += (sender, e) => _rpm.Enabled = _rpmCheckBox.Checked;
            layout.Controls.Add(_rpmCheckBox);
            layout.Controls.Add(_rpm);

            _roadSpeedCheckBox = new CheckBox { Text = "Road speed", AutoSize = true };
            _roadSpeed = new NumericUpDown { Maximum = 500, DecimalPlaces = 1, Enabled = false, Width = 90 };
            _roadSpeedCheckBox.CheckedChanged += (sender, e) => _roadSpeed.Enabled = _roadSpeedCheckBox.Checked;
            layout.Controls.Add(_roadSpeedCheckBox);
            layout.Controls.Add(_roadSpeed);

            var ok = Gui.OkCancelRow.Add(this, layout);
            // OK closes the dialog without validation, so a checked field left at 0 is returned as
            // 0.
            ok.DialogResult = DialogResult.OK;
            Controls.Add(layout);
        }

        public bool HasRpm => _rpmCheckBox.Checked;

        /// <summary>
        /// Returns the field's value even when its box is unchecked, so it only counts when HasRpm
        /// is true.
        /// </summary>
        public double Rpm => (double)_rpm.Value;

        public bool HasRoadSpeed => _roadSpeedCheckBox.Checked;

        public double RoadSpeed => (double)_roadSpeed.Value;
    }
}
