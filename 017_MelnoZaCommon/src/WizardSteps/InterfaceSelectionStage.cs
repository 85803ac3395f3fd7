/*
 * A wizard step where the user picks a single-channel or a three-channel interface by clicking one
 * of two image buttons. Next is disabled when the step is shown, so a button click is the way
 * forward. The click notifies NotifyChanged subscribers, stores the choice in
 * IsThreeChannelInterface, enables Next and moves the wizard on.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using TSWizards;
using Velbebex.Common;
using Velbebex.Common.Controls;

namespace MelnoZa.Common.WizardSteps
{
	public class InterfaceSelectionStage : BaseStepNoHelp
	{
		private Action<bool> _notifyChanged;
		private bool _isThreeChannelInterface;
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Button _trippleNVHButton;
		private System.Windows.Forms.Button _singleNVHButton;
		private System.Windows.Forms.Label label1;
		#region Construction

		public event Action<bool> NotifyChanged
		{
			add
			{
				_notifyChanged = (Action<bool>)Delegate.Combine(_notifyChanged, value);
			}

			remove
			{
				_notifyChanged = (Action<bool>)Delegate.Remove(_notifyChanged, value);
			}
		}

		public bool IsThreeChannelInterface
		{
			get
			{
				return _isThreeChannelInterface;
			}

			private set
			{
				_isThreeChannelInterface = value;
			}
		}
		/// <summary>
		/// Default constructor of the InterfaceSelectionStage class.
		/// </summary>
		public InterfaceSelectionStage()
		{
			InitializeComponent();
		}
		#endregion

		#region Overrides
		protected override void OnShowStep(TSWizards.ShowStepEventArgs e)
		{
			// Next stays off until one of the buttons is clicked; Notify turns it back on.
			Wizard.NextEnabled = false;
			base.OnShowStep(e);
		}
		#endregion
		#region Event Management

		private void singleNVHButton_Click(object sender, System.EventArgs e)
		{
			Notify(false);
		}

		private void trippleNVHButton_Click(object sender, System.EventArgs e)
		{
			Notify(true);
		}

		/// <summary>
		/// Subscribers are called before IsThreeChannelInterface is updated, so a handler that
		/// reads the property still sees the previous choice. Next is then enabled and MoveNext
		/// called, so the wizard advances without another click.
		/// </summary>
		private void Notify(bool isThreeChannelInterface)
		{
			if (_notifyChanged != null)
				_notifyChanged(isThreeChannelInterface);
			IsThreeChannelInterface = isThreeChannelInterface;
			Wizard.NextEnabled = true;
			Wizard.MoveNext();
		}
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
		#endregion
		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(InterfaceSelectionStage));
			this._singleNVHButton = new System.Windows.Forms.Button();
			this._trippleNVHButton = new System.Windows.Forms.Button();
			this.label1 = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// _singleNVHButton
			// 
			this._singleNVHButton.Image = global::MelnoZa.Common.Properties.Resources._1x_NVH_interface_low;
			resources.ApplyResources(this._singleNVHButton, "_singleNVHButton");
			this._singleNVHButton.Name = "_singleNVHButton";
			this._singleNVHButton.UseVisualStyleBackColor = false;
			this._singleNVHButton.Click += new System.EventHandler(this.singleNVHButton_Click);
			// 
			// _trippleNVHButton
			// 
			this._trippleNVHButton.Image = global::MelnoZa.Common.Properties.Resources._3x_NVH_interface_low;
			resources.ApplyResources(this._trippleNVHButton, "_trippleNVHButton");
			this._trippleNVHButton.Name = "_trippleNVHButton";
			this._trippleNVHButton.UseVisualStyleBackColor = false;
			this._trippleNVHButton.Click += new System.EventHandler(this.trippleNVHButton_Click);
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			// 
			// InterfaceSelectionStage
			// 
			this.Controls.Add(this.label1);
			this.Controls.Add(this._trippleNVHButton);
			this.Controls.Add(this._singleNVHButton);
			this.Name = "InterfaceSelectionStage";
			this.Controls.SetChildIndex(this.Description, 0);
			this.Controls.SetChildIndex(this._singleNVHButton, 0);
			this.Controls.SetChildIndex(this._trippleNVHButton, 0);
			this.Controls.SetChildIndex(this.label1, 0);
			this.ResumeLayout(false);

		}
		#endregion
	}
}
