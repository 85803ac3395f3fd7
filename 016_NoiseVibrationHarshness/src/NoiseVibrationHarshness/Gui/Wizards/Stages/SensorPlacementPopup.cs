/*
 * A borderless, taskbar-less popup form that shows one sensor image, opens at a caller-chosen
 * position and closes itself as soon as it loses activation.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;

namespace NoiseVibrationHarshness.Gui.Wizards.Stages
{
    public class SensorPlacementPopup : Form
    {
        private void UxPopup_Deactivate(object sender, EventArgs e)
        {
            // Deactivate is wired up in InitializeComponent, so clicking anywhere outside the
            // popup dismisses it; a modeless form is disposed on Close, so each display needs a
            // new instance.
            Close();
        }

        public SensorPlacementPopup()
        {
            InitializeComponent();
        }

        internal void SetSensorImage(bool isEnabled, bool isActive)
        {
            // A disabled sensor always shows the same image whatever isActive is; only enabled
            // sensors switch between the active and inactive images.
            if (!isEnabled)
            {
                pictureBox1.Image = Properties.Resources.Ta143Icon;
                return;
            }

            pictureBox1.Image = isActive ? Properties.Resources.Ta114Icon : Properties.Resources.Ta144Icon;
        }

        internal void ShowAt(Control owner, Point location)
        {
            // Without Manual the form would apply its own start position and ignore Location.
            StartPosition = FormStartPosition.Manual;
            Location = location;
            Show(owner);
            // Focus makes the popup the active window, so Deactivate fires when focus later moves
            // elsewhere.
            Focus();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                components?.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(SensorPlacementPopup));
            this.pictureBox1 = new PictureBox();
            ((ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.SuspendLayout();
            // 
            // pictureBox1
            // 
            this.pictureBox1.Image = Properties.Resources.Ta143Icon;
            resources.ApplyResources(this.pictureBox1, "pictureBox1");
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.TabStop = false;
            // 
            // SensorPlacementPopup
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.pictureBox1);
            this.FormBorderStyle = FormBorderStyle.None;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SensorPlacementPopup";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Deactivate += new EventHandler(this.UxPopup_Deactivate);
            ((ISupportInitialize)(this.pictureBox1)).EndInit();
            this.ResumeLayout(false);
        }

        #endregion

        private IContainer components = null;
        private PictureBox pictureBox1;
    }
}
