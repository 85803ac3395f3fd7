using System.ComponentModel;
using System.Windows.Forms;
using TSWizards;

namespace MelnoZa.Common.WizardSteps
{
	/// <summary>
	/// Wizard step base class that hides the Help button whenever the step is shown. It also
	/// records whether the step is the one on display.
	/// </summary>
	public class BaseStepNoHelp : BaseStepWithViabilityCheck
	{
		private bool _isVisible = false;
		private System.ComponentModel.IContainer components;
		#region Construction
		/// <summary>
		/// Default constructor of the BaseStepNoHelp class.
		/// </summary>
		protected BaseStepNoHelp()
		{
			InitializeComponent();
			// A newly created step counts as not shown until OnShowStep runs.
			IsVisible = false;
		}
		#endregion

		#region Properties
		public bool IsVisible
		{
			get
			{
				return _isVisible;
			}
			set
			{
				_isVisible = value;
			}
		}
		#endregion

		#region Override
		protected override void OnNext()
		{
			// Cleared before leaving, so a converter set while another step is showing does not
			// update this step's UI.
			IsVisible = false;
			base.OnNext ();
		}

		protected override void OnBack()
		{
			IsVisible = false;
			base.OnBack ();
		}
		
		protected override void OnShowStep(TSWizards.ShowStepEventArgs e)
		{
			base.OnShowStep (e);
			// The button is hidden here because the wizard shares one Help button across all its
			// steps.
			Wizard.SetHelpButtonVisibility(false);
			IsVisible = true;

		}
		#endregion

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

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.SuspendLayout();
			//
			// This step
			//
			this.Name = "BaseStepNoHelp";
			this.ResumeLayout(false);

		}
		#endregion
	}
}
