/*
 * Dialog that shows two VINs side by side and records in UseAcquiredVin which one the user picked:
 * the second button sets it true, the first sets it false, and closing any other way leaves it
 * false.
 */
using System;
using System.Windows.Forms;

namespace NoiseVibrationHarshness.Gui
{
    public partial class VehicleDetailsOptionsForm : Form
    {
        public VehicleDetailsOptionsForm()
        {
            InitializeComponent();
            UseAcquiredVin = false;
        }

        public VehicleDetailsOptionsForm(string enteredVin, string gatheredVin) : this()
        {
            _lblEnteredVin.Text = enteredVin;
            _lblOBDGatheredVin.Text = gatheredVin;
        }

        public bool UseAcquiredVin { get; private set; }

        private void OnBtnUseEnteredVinClicked(object sender, EventArgs e)
        {
            UseAcquiredVin = false;
            Close();
        }

        private void OnBtnUseGatheredVinClicked(object sender, EventArgs e)
        {
            UseAcquiredVin = true;
            Close();
        }
    }
}
