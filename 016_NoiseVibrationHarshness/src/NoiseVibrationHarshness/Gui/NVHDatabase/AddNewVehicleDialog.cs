/*
 * A modal dialog around a make-and-model panel that hands back a new powertrain. The panel's two
 * events close the dialog. Cancelled always yields DialogResult.Cancel. NewVehicleCreated takes
 * the event sender as the powertrain and yields OK only if that sender is an IPowertrain, which
 * callers read from Powertrain after the dialog closes.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using NoiseVibrationHarshness.DataTypes;
using NoiseVibrationHarshness.VehicleDetails;

namespace NoiseVibrationHarshness.Gui.NVHDatabase
{
    public class AddNewVehicleDialog : Form
    {
        private readonly CarMakeAndModelPanel _carMakeAndModelPanel;

        private IPowertrain _powertrain;

        private IContainer _components;

        /// <param name="vehicleDatabase">
        /// </param>
        /// <param name="tireCorrectionFactorsLookup">
        /// </param>
        public AddNewVehicleDialog(PowertrainCollection vehicleDatabase, TireCorrectionFactorsLookup tireCorrectionFactorsLookup)
        {
            // The panel is built after InitializeComponent has already resumed layout, so layout
            // is suspended again here until the panel is added.
            SuspendLayout();
            InitializeComponent();

            _carMakeAndModelPanel = new CarMakeAndModelPanel(vehicleDatabase, tireCorrectionFactorsLookup)
            {
                Dock = DockStyle.Fill,
                Location = new System.Drawing.Point(0, 0),
                Name = "_carMakeAndModelPanel",
                TabIndex = 0
            };
            _carMakeAndModelPanel.NewVehicleCreated += _carMakeAndModelPanel_NewVehicleCreated;
            _carMakeAndModelPanel.Cancelled += _carMakeAndModelPanel_Cancelled;

            // The client area is sized to the panel's own size before the panel is docked to fill
            // it.
            ClientSize = _carMakeAndModelPanel.Size;
            Controls.Add(_carMakeAndModelPanel);
            ResumeLayout(false);
        }

        /// <summary>
        /// Set only by the NewVehicleCreated handler. It is null after a cancel, or when the sender
        /// was not a powertrain.
        /// </summary>
        public IPowertrain Powertrain
        {
            get
            {
                return _powertrain;
            }

            private set
            {
                _powertrain = value;
            }
        }

        /// <param name="sender">
        ///     The sender.
        /// </param>
        /// <param name="e">
        ///     The <see cref="EventArgs"/> instance containing the event data.
        /// </param>
        private void _carMakeAndModelPanel_Cancelled(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
            Close();
        }

        /// <param name="sender">
        ///     The sender.
        /// </param>
        /// <param name="e">
        ///     The <see cref="EventArgs"/> instance containing the event data.
        /// </param>
        private void _carMakeAndModelPanel_NewVehicleCreated(object sender, EventArgs e)
        {
            // The new powertrain is carried as the event sender and not in the event args.
            Powertrain = sender as IPowertrain;
            // If the sender is not an IPowertrain, Powertrain becomes null and the dialog reports
            // Cancel, so OK always comes with a non-null Powertrain.
            DialogResult = Powertrain == null ? DialogResult.Cancel : DialogResult.OK;
            Close();
        }

        /// <param name="disposing">
        ///     The disposing.
        /// </param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (_components != null)
                {
                    _components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(NoiseVibrationHarshness.Gui.NVHDatabase.AddNewVehicleDialog));
            SuspendLayout();

			//
			// AddNewVehicleDialog
			//
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
			this.Name = "AddNewVehicleDialog";
			this.ShowInTaskbar = false;
			this.ResumeLayout(false);
        }
    }
}
