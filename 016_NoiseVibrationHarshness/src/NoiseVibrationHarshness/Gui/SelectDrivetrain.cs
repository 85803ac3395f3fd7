/*
 * Four drive-type buttons, each re-raising its click as a parameterless event of its own; the
 * control keeps no state and leaves the meaning of each choice to subscribers such as
 * SelectDriveTypeForm. A click with no subscriber does nothing.
 */
#region

using System;
using System.ComponentModel;
using System.Windows.Forms;

#endregion

namespace NoiseVibrationHarshness.Gui
{
    public class SelectDrivetrain : UserControl
    {
        public SelectDrivetrain()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Raised with no arguments; subscribers tell the choices apart only by which event fired.
        /// </summary>
        public event Action RearWheelDriveClick;
        public event Action FrontWheelDriveClick;
        public event Action AllWheelDriveClick;
        public event Action FourWheelDriveClick;

        /// <summary>
        /// The delegate is copied to a local before the null check so that an unsubscribe between
        /// the check and the call cannot leave a null delegate to invoke.
        /// </summary>
        private void _btnRearWheelDrive_Click(object sender, EventArgs e)
        {
            var handler = RearWheelDriveClick;
            if (handler != null)
                handler();
        }

        /// <summary>
        /// Same copy-then-check pattern as the rear-wheel handler.
        /// </summary>
        private void _btnFrontWheelDrive_Click(object sender, EventArgs e)
        {
            var handler = FrontWheelDriveClick;
            if (handler != null)
                handler();
        }

        private void _btnAllWheelDrive_Click(object sender, EventArgs e)
        {
            var handler = AllWheelDriveClick;
            if (handler != null)
                handler();
        }

        private void _btnFourWheelDrive_Click(object sender, EventArgs e)
        {
            var handler = FourWheelDriveClick;
            if (handler != null)
                handler();
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(SelectDrivetrain));
            this.label2 = new System.Windows.Forms.Label();
            this.btnFourWheelDrive = new System.Windows.Forms.Button();
            this.btnAllWheelDrive = new System.Windows.Forms.Button();
            this.btnFrontWheelDrive = new System.Windows.Forms.Button();
            this.btnRearWheelDrive = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // btnFourWheelDrive
            // 
            resources.ApplyResources(this.btnFourWheelDrive, "btnFourWheelDrive");
            this.btnFourWheelDrive.Name = "btnFourWheelDrive";
            this.btnFourWheelDrive.UseVisualStyleBackColor = true;
            this.btnFourWheelDrive.Click += new System.EventHandler(this._btnFourWheelDrive_Click);
            // 
            // btnAllWheelDrive
            // 
            resources.ApplyResources(this.btnAllWheelDrive, "btnAllWheelDrive");
            this.btnAllWheelDrive.Name = "btnAllWheelDrive";
            this.btnAllWheelDrive.UseVisualStyleBackColor = true;
            this.btnAllWheelDrive.Click += new System.EventHandler(this._btnAllWheelDrive_Click);
            // 
            // btnFrontWheelDrive
            // 
            resources.ApplyResources(this.btnFrontWheelDrive, "btnFrontWheelDrive");
            this.btnFrontWheelDrive.Name = "btnFrontWheelDrive";
            this.btnFrontWheelDrive.UseVisualStyleBackColor = true;
            this.btnFrontWheelDrive.Click += new System.EventHandler(this._btnFrontWheelDrive_Click);
            // 
            // btnRearWheelDrive
            // 
            resources.ApplyResources(this.btnRearWheelDrive, "btnRearWheelDrive");
            this.btnRearWheelDrive.Name = "btnRearWheelDrive";
            this.btnRearWheelDrive.UseVisualStyleBackColor = true;
            this.btnRearWheelDrive.Click += new System.EventHandler(this._btnRearWheelDrive_Click);
            // 
            // SelectDrivetrain
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.label2);
            this.Controls.Add(this.btnFourWheelDrive);
            this.Controls.Add(this.btnAllWheelDrive);
            this.Controls.Add(this.btnFrontWheelDrive);
            this.Controls.Add(this.btnRearWheelDrive);
            this.Name = "SelectDrivetrain";
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
        private IContainer components;
        private Label label2;
        private Button btnFourWheelDrive;
        private Button btnAllWheelDrive;
        private Button btnFrontWheelDrive;
        private Button btnRearWheelDrive;
    }
}
