/*
 * Shows a borderless form as a tooltip for a vibration, either with a help link for a marker or
 * with notes and a magnitude for a bar graph. Each Show hides the form, fills the labels, then
 * moves and shows it with focus. Losing activation hides it again, and UpdateMagnitude refreshes
 * the text while the form still describes the same bar.
 */
using MelnoZa.Common;
using MelnoZa.Common.Properties;
using NoiseVibrationHarshness.Help;
using NoiseVibrationHarshness.Vibrations;
using System;
using System.Drawing;
using System.Windows.Forms;


namespace NoiseVibrationHarshness.Gui.FrequencyTracker.Controls.FFTLineGraph
{
    public partial class VibrationCustomToolTip : Form
    {
        /// <summary>
        /// Control passed to the help loader when the link is clicked; only the vibration overload
        /// of Show sets it.
        /// </summary>
        Control _helpContextControl;
        Vibration _vibration;
        public VibrationCustomToolTip()
        {
            InitializeComponent();
            _linkLabel.Click += _link_Click;
            this.Deactivate += OnFormDeactivate;
        }

        public Vibration Vibration
        {
            get { return _vibration; }
            private set { _vibration = value; }
        }

        public void Show(Vibration vibration, Control control, Point point, bool autoOffset = true)
        {
            this.Hide();

            _headerLabel.Text = vibration.ToolTipHeader;
            _mainTextLabel.Text = vibration.ToolTipText;
            _linkLabel.Text = Resources.CustomToolTip_Show_Click_for_more_information;
            // Custom vibrations get no link.
            _linkLabel.Visible = !(vibration is CustomVibration);
            Vibration = vibration;
            _helpContextControl = control;

            if (autoOffset)
            {
                point.Offset(20, -1 * (this.Height / 2));  // vertical align the centre of the tooltip to the point
            }

            LocateAndShowTooltip(point);
        }

        public void Show(Point point, BarGraphData<Vibration> barGraphDataVibration, string value)
        {
            this.Hide();

            Vibration = barGraphDataVibration.Tag;
            _headerLabel.Text = barGraphDataVibration.TooltipHeader ?? barGraphDataVibration.SmallCaption;
            _linkLabel.Visible = false;

            AddNotesAndValueToMainTextLabel(barGraphDataVibration.Notes, value);

            // The tooltip is centred horizontally on the point: one 200 pixels wide at X 500 is
            // placed at X 400.
            var loc = new Point(point.X - this.Width / 2, point.Y); // no need to offset for bargraph to account for the marker
            LocateAndShowTooltip(loc);
        }

        public void UpdateMagnitude(BarGraphData<Vibration> barGraphData, string magnitudeValue)
        { 
            // Text is replaced only when both the header and the vibration's Tag match what is
            // shown, so updates for other bars are dropped.
            if ((barGraphData.TooltipHeader ?? barGraphData.SmallCaption) == _headerLabel.Text)
            {
                if (barGraphData.Tag.Tag == this.Vibration.Tag)
                {
                    AddNotesAndValueToMainTextLabel(barGraphData.Notes, magnitudeValue);
                }
            }
        }

        private void OnFormDeactivate(object sender, EventArgs e)
        {
            if (this.Visible)
            {
                this.Hide();
            }
        }

        private void _link_Click(object sender, EventArgs e)
        {
            InformationDisplayController.LoadHelpFileForGivenVibration(_helpContextControl, Vibration);
        }

        private void AddNotesAndValueToMainTextLabel(string notes, string magnitudeValue)
        {
            string toolTipText;

            if (string.IsNullOrWhiteSpace(notes))
            {
                toolTipText = magnitudeValue;
            }
            else
            {
                // A value of "3 dB" with notes gives the value, then a blank line, then the notes.
                toolTipText = $"{magnitudeValue}{Environment.NewLine}{Environment.NewLine}{notes}";
            }

            _mainTextLabel.Text = toolTipText;
        }

        private void LocateAndShowTooltip(Point point)
        {
            this.Location = point;
            base.Show();
            // Focus activates the form, so a later Deactivate, when the user clicks elsewhere,
            // hides it.
            this.Focus();
        }
    }
}
