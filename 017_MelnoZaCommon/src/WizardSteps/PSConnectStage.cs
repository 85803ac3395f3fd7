/*
 * A wizard step that shows whether a connected device is present and licensed for the named
 * plug-in. When shown, it checks the assigned converter. If the device is connected and licensed,
 * Next is enabled, or the step is skipped when it was reached by moving backwards. In every other
 * state the not-detected text is shown and Next stays off. Assigning Converter while the step is
 * visible refreshes the display, and ChangeUI moves updates onto the UI thread.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Data;
using System.Windows.Forms;
using TSWizards;
using Velbebex.Common;
using System.Text;
using MelnoZa.Common.Licence;
using Velbebex.Devices;
using Velbebex.UsageStats;
using Velbebex.Common.Controls;
using MelnoZa.Common.Security;

namespace MelnoZa.Common.WizardSteps
{
	public class PSConnectStage : BaseStepNoHelp
	{
		#region Private data
		private readonly string _plugInName;
		private IConverter _converter;
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Label lblConnectionNote;
		private System.Windows.Forms.Label lblVelbebexDetected;
		private System.Windows.Forms.PictureBox pbxVelbebexConnectionIllustration;
		private System.Windows.Forms.ProgressBar connectionProgressBar;
		private System.Windows.Forms.Label lblSearching;
		#endregion
		
		#region Construction
		public PSConnectStage(string plugInName)
		{
			_plugInName = plugInName;
			InitializeComponent();
			_converter = null; 
		}
		#endregion

		#region Properties
		/// <summary>
		/// May be set from any thread, since the refresh goes through ChangeUI. A null converter
		/// counts as not connected.
		/// </summary>
		public IConverter Converter
		{
			set
			{
				_converter = value;
				if (IsVisible)
					NotifyConnectArea(_converter != null && _converter.IsConnected);
			}
		}
		#endregion
		
		#region Overrides
		protected override void OnShowStep(TSWizards.ShowStepEventArgs e)
		{
			base.OnShowStep (e);
			Tracer.WriteLine(System.Diagnostics.TraceLevel.Info, "Loading PSConnectStage", true);
			if (_converter != null)
			{
				if (_converter.IsConnected)
				{

					// A new license check is built each time the step is shown, using the
					// allowSerial value from the app resources and the shared feature lookup.
					var licensing = new Licensing(_converter, () => AppResources.GetString("allowSerial", true), FeaturesLookup.GetInstance(), false);

					if (licensing.GetDeviceIsLicenced(_plugInName, null))
					{
						// When the step is reached by a backwards move and the device is licensed,
						// the wizard is sent straight on to the next step.
						if (e.Direction == BaseWizard.StepDirection.Backwards)
						{
							Wizard.MoveNext();
						}
						else
						{
                            NotifyConnectArea(true);
                          
						}	
						return;
					}

                    NotifyConnectArea(false);
					return;
				}
			}

            NotifyConnectArea(false);
		}
		
		/// <summary>
		/// On a finish step the base OnNext is skipped, so the idle handler stays attached and
		/// IsVisible stays true.
		/// </summary>
		protected override void OnNext()
		{
			if (!IsFinishStep)
			{
				base.OnNext();
			}
		}
		#endregion
		
		#region Functionality
		private void NotifyConnectArea(bool isVelbebex)
		{
            ChangeUI(isVelbebex);
		}

        /// <summary>
        /// If InvokeRequired is true and a handle exists, the call is reposted with BeginInvoke and
        /// returns at once. The second check leaves without changes if marshalling is still
        /// required. On the UI thread it sets the detected label to green or red and updates the
        /// searching text. It hides the marquee bar once the device is found.
        /// </summary>
        private void ChangeUI(bool foundGarraRio)
        {
            if (IsHandleCreated && InvokeRequired)
            {
                BeginInvoke(new MethodInvoker(() => ChangeUI(foundGarraRio)));
                return;
            }

            if (InvokeRequired) return;

            var lblVelbebexDetectedText = foundGarraRio ? Properties.Resources.GarraRioFound : Properties.Resources.GarraRioNotDetected;
            var lblSearchingText = foundGarraRio ? Properties.Resources.SearchingForGarraRioSuccess : Properties.Resources.SearchingForGarraRioProgress;
            var color = foundGarraRio ? Color.Green : Color.Red;
            // Wizard can be null here, so Next is toggled only when a wizard is attached.
            if (Wizard != null) Wizard.NextEnabled = foundGarraRio;
            lblVelbebexDetected.Text = lblVelbebexDetectedText;
            lblVelbebexDetected.ForeColor = color;
            lblSearching.Text = lblSearchingText;
            connectionProgressBar.Visible = !foundGarraRio;
        }

		#endregion

		#region Windows Form Designer generated code
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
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
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling")]
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PSConnectStage));
			this.lblConnectionNote = new System.Windows.Forms.Label();
			this.lblVelbebexDetected = new System.Windows.Forms.Label();
			this.pbxVelbebexConnectionIllustration = new System.Windows.Forms.PictureBox();
			this.connectionProgressBar = new System.Windows.Forms.ProgressBar();
			this.lblSearching = new System.Windows.Forms.Label();
			((System.ComponentModel.ISupportInitialize)(this.pbxVelbebexConnectionIllustration)).BeginInit();
			this.SuspendLayout();
			// 
			// Description
			// 
			resources.ApplyResources(this.Description, "Description");
			// 
			// lblConnectionNote
			// 
			resources.ApplyResources(this.lblConnectionNote, "lblConnectionNote");
			this.lblConnectionNote.Name = "lblConnectionNote";
			// 
			// lblVelbebexDetected
			// 
			resources.ApplyResources(this.lblVelbebexDetected, "lblVelbebexDetected");
			this.lblVelbebexDetected.ForeColor = System.Drawing.Color.Red;
			this.lblVelbebexDetected.Name = "lblVelbebexDetected";
			// 
			// pbxVelbebexConnectionIllustration
			// 
			this.pbxVelbebexConnectionIllustration.Image = AppResources.GetImage("garrario_usb_connection");
			resources.ApplyResources(this.pbxVelbebexConnectionIllustration, "pbxVelbebexConnectionIllustration");
			this.pbxVelbebexConnectionIllustration.Name = "pbxVelbebexConnectionIllustration";
			this.pbxVelbebexConnectionIllustration.TabStop = false;
			this.pbxVelbebexConnectionIllustration.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
			// 
			// connectionProgressBar
			// 
			resources.ApplyResources(this.connectionProgressBar, "connectionProgressBar");
			this.connectionProgressBar.MarqueeAnimationSpeed = 20;
			this.connectionProgressBar.Name = "connectionProgressBar";
			this.connectionProgressBar.Style = System.Windows.Forms.ProgressBarStyle.Marquee;
			// 
			// lblSearching
			// 
			resources.ApplyResources(this.lblSearching, "lblSearching");
			this.lblSearching.Name = "lblSearching";
			// 
			// PSConnectStage
			// 
			this.Controls.Add(this.lblSearching);
			this.Controls.Add(this.connectionProgressBar);
			this.Controls.Add(this.pbxVelbebexConnectionIllustration);
			this.Controls.Add(this.lblConnectionNote);
			this.Controls.Add(this.lblVelbebexDetected);
			this.Name = "PSConnectStage";
			resources.ApplyResources(this, "$this");
			this.Controls.SetChildIndex(this.Description, 0);
			this.Controls.SetChildIndex(this.lblVelbebexDetected, 0);
			this.Controls.SetChildIndex(this.lblConnectionNote, 0);
			this.Controls.SetChildIndex(this.pbxVelbebexConnectionIllustration, 0);
			this.Controls.SetChildIndex(this.connectionProgressBar, 0);
			this.Controls.SetChildIndex(this.lblSearching, 0);
			((System.ComponentModel.ISupportInitialize)(this.pbxVelbebexConnectionIllustration)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion
	}
}
