/*
 * A wizard step that polls CheckWizardViability on each application idle while it is shown. While
 * that check returns false, the wizard's Next and Back buttons are disabled; once it returns true
 * again, their earlier states come back. OnShowStep attaches the idle handler, and Next, Back, a
 * lost wizard or a hidden step detach it.
 */
using System;
using System.Windows.Forms;
using TSWizards;

namespace MelnoZa.Common.WizardSteps
{
	public class BaseStepWithViabilityCheck : BaseStep
	{
		/// <summary>
		/// Button states captured when the step turns non-viable and written back when it becomes
		/// viable again.
		/// </summary>
		private bool _previousNextEnabled = true;
		private bool _previousBackEnabled = true;
		
		private bool _viability = true;
		
		#region Overrides
		protected override void OnNext()
		{
			Application.Idle -= CheckIdle;
			base.OnNext ();
		}

		protected override void OnBack()
		{
			Application.Idle -= CheckIdle;
			base.OnBack ();
		}
		
		protected override void OnParentChanged(EventArgs e)
		{
			if (Wizard == null)
				Application.Idle -= CheckIdle;
		}
		
		protected override void OnShowStep(TSWizards.ShowStepEventArgs e)
		{
			base.OnShowStep (e);
			Application.Idle += CheckIdle;
		}
		#endregion
		
		#region Functionality
		protected virtual bool CheckWizardViability()
		{
			return true;
		}
		
		
		/// <summary>
		/// True only when this control and all its parents are visible and the topmost one is a
		/// Form.
		/// </summary>
		private bool VisibilityCheck()
		{
			Control aControl = this;
			while (true)
			{
				if (!aControl.Visible)
					return false;
					
				if (aControl.Parent == null)
					return aControl is Form;
					
				aControl = aControl.Parent;
				
			}
		}
		#endregion
		
		#region Event Management
		private void CheckIdle(object sender, EventArgs args)
		{
			if (Wizard == null || !VisibilityCheck())
			{
				Application.Idle -= CheckIdle;
				return;
			}
			
			bool viability = CheckWizardViability();
			
			if (viability != _viability)
			{
				_viability = viability;
				if (_viability)
				{
					Wizard.NextEnabled = _previousNextEnabled;
					Wizard. BackEnabled = _previousBackEnabled;
				}
				else
				{
					_previousNextEnabled = Wizard.NextEnabled;
					_previousBackEnabled = Wizard.BackEnabled;
					Wizard.NextEnabled = false;
					Wizard.BackEnabled = false;
				}
			}
		}
		#endregion
	}
}
