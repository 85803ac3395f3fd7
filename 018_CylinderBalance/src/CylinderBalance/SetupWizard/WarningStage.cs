/*
 * A wizard step that shows a single resource-text label and reports the wizard as viable only when
 * the hosting wizard is a CylinderBalanceWizard whose Balance reports a connected device.
 */
using System.Resources;
using System.Windows.Forms;
using MelnoZa.Common.Capture;
using MelnoZa.Common.WizardSteps;
using CylinderBalance.Properties;

namespace CylinderBalance.SetupWizard
{
    public class WarningStage : BaseStepWithViabilityCheck
    {
        private System.ComponentModel.IContainer components;
        private Label label1;

        public WarningStage()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Any other wizard type, or none at all, leaves ready at false, so the check fails rather
        /// than throwing on a failed cast.
        /// </summary>
        protected override bool CheckWizardViability()
        {
            bool ready = false;
            CylinderBalanceWizard wiz = this.Wizard as CylinderBalanceWizard;
            if (wiz != null)
            {
                ready = wiz.Balance.DeviceConnected;
            }

            return ready;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (this.components != null)
                {
                    this.components.Dispose();
                }
            }

            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(WarningStage));
            this.label1 = new Label();
            this.SuspendLayout();
            resources.ApplyResources(this.Description, "Description");
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            this.Controls.Add(this.label1);
            this.Name = "WarningStage";
            resources.ApplyResources(this, "$this");
            this.Controls.SetChildIndex(this.Description, 0);
            this.Controls.SetChildIndex(this.label1, 0);
            this.ResumeLayout(false);
        }
    }
}
