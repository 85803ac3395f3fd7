// Stand-in for the TSWizards wizard library, which is outside code that this tree does not hold and no registry
// serves. Written from its callers (016, 017 WizardSteps, 018, 007): a wizard form that really moves between named
// steps with Back, Next/Finish, Cancel and Help, and steps that raise their show, next, back and finish events.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using QuavoRix.EventTypes;

namespace TSWizards
{
	public delegate void ShowStepEventHandler(object sender, ShowStepEventArgs e);

	public class ShowStepEventArgs : EventArgs
	{
		public ShowStepEventArgs(BaseWizard.StepDirection direction)
		{
			Direction = direction;
		}

		public BaseWizard.StepDirection Direction { get; }
	}

	/// <summary>A form that shows one named step at a time in PanelStep; the step name "FINISHED" ends it.</summary>
	public class BaseWizard : Form
	{
		public const string FinishedStepName = "FINISHED";

		public enum StepDirection
		{
			Next,
			Back,
			Forward = Next,
			Backward = Back,
			Backwards = Back
		}

		private readonly Dictionary<string, BaseStep> _steps = new Dictionary<string, BaseStep>();
		private readonly Label _title = new Label { Dock = DockStyle.Fill, Font = new Font(SystemFonts.DefaultFont, FontStyle.Bold) };
		private readonly PictureBox _logo = new PictureBox { Dock = DockStyle.Right, Width = 64, SizeMode = PictureBoxSizeMode.Zoom };
		private readonly Panel _bottomPanel = new Panel { Dock = DockStyle.Bottom, Height = 40 };
		private BaseStep _currentStep;

		protected readonly Button _helpButton = new Button { Text = "Help", Dock = DockStyle.Left };
		protected readonly Button Back = new Button { Text = "< Back", Dock = DockStyle.Right };
		protected readonly Button Next = new Button { Text = "Next >", Dock = DockStyle.Right };
		protected readonly Button Cancel = new Button { Text = "Cancel", Dock = DockStyle.Right };
		protected readonly Panel WizardTop = new Panel { Dock = DockStyle.Top, Height = 64 };
		protected readonly Panel PanelStep = new Panel { Dock = DockStyle.Fill };

		public event EventHandler LoadSteps;

		public BaseWizard()
		{
			WizardTop.Controls.Add(_title);
			WizardTop.Controls.Add(_logo);
			_bottomPanel.Controls.AddRange(new Control[] { Back, Next, Cancel, _helpButton });
			Controls.Add(PanelStep);
			Controls.Add(WizardTop);
			Controls.Add(_bottomPanel);
			Next.Click += (s, e) => MoveNext();
			Back.Click += (s, e) => MoveBack();
			Cancel.Click += (s, e) => { DialogResult = DialogResult.Cancel; Close(); };
		}

		public string FirstStepName { get; set; }

		public string Title
		{
			get { return _title.Text; }
			set { _title.Text = value; }
		}

		public Image Logo
		{
			get { return _logo.Image; }
			set { _logo.Image = value; }
		}

		public bool NextEnabled
		{
			get { return Next.Enabled; }
			set { Next.Enabled = value; }
		}

		public bool BackEnabled
		{
			get { return Back.Enabled; }
			set { Back.Enabled = value; }
		}

		public void AddStep(string name, BaseStep step)
		{
			step.Name = name;
			_steps[name] = step;
			step.SetWizard(this);
		}

		public BaseStep GetStep(string name)
		{
			BaseStep step;
			return name != null && _steps.TryGetValue(name, out step) ? step : null;
		}

		public string GetStepName(BaseStep step)
		{
			foreach (var pair in _steps)
				if (pair.Value == step)
					return pair.Key;
			return null;
		}

		/// <summary>The names met by following NextStep from the first step to the end.</summary>
		public IList<string> GetNamesOfFirstStepThroughToLastStep()
		{
			var names = new List<string>();
			for (var name = FirstStepName; GetStep(name) != null && !names.Contains(name); name = GetStep(name).NextStep)
				names.Add(name);
			return names;
		}

		/// <summary>Adds a step under a new name and links it in after an existing step.</summary>
		public void InsertStepAfter(string existingName, BaseStep step, string name)
		{
			var existing = GetStep(existingName);
			step.PreviousStep = existingName;
			step.NextStep = existing.NextStep;
			var following = GetStep(existing.NextStep);
			if (following != null)
				following.PreviousStep = name;
			existing.NextStep = name;
			AddStep(name, step);
		}

		/// <summary>Takes a step out of the chain, joining its neighbours; recursive also disposes the step.</summary>
		public void RemoveStepAndRelinkSurroundingSteps(string name, bool recursive)
		{
			var step = GetStep(name);
			if (step == null)
				return;
			var previous = GetStep(step.PreviousStep);
			var following = GetStep(step.NextStep);
			if (previous != null)
				previous.NextStep = step.NextStep;
			if (following != null)
				following.PreviousStep = step.PreviousStep;
			if (FirstStepName == name)
				FirstStepName = step.NextStep;
			_steps.Remove(name);
			step.SetWizard(null);
			if (recursive)
				step.Dispose();
		}

		public void SetHelpButtonVisibility(bool visible)
		{
			_helpButton.Visible = visible;
		}

		public void EnableCurrentStep(bool enable)
		{
			if (_currentStep != null)
				_currentStep.Enabled = enable;
		}

		public void EnableBottomPanel(bool enable)
		{
			_bottomPanel.Enabled = enable;
		}

		public void MoveNext()
		{
			if (_currentStep == null)
				return;
			_currentStep.RaiseNext();
			if (_currentStep.IsFinishStep)
			{
				_currentStep.RaiseFinish();
				DialogResult = DialogResult.OK;
				Close();
				return;
			}
			ShowStep(_currentStep.NextStep, StepDirection.Next);
		}

		public void MoveBack()
		{
			if (_currentStep == null || GetStep(_currentStep.PreviousStep) == null)
				return;
			_currentStep.RaiseBack();
			ShowStep(_currentStep.PreviousStep, StepDirection.Back);
		}

		protected virtual void OnLoadSteps(EventArgs e)
		{
			LoadSteps?.Invoke(this, e);
		}

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			OnLoadSteps(EventArgs.Empty);
			ShowStep(FirstStepName, StepDirection.Next);
		}

		private void ShowStep(string name, StepDirection direction)
		{
			var step = GetStep(name);
			if (step == null)
				return;
			PanelStep.Controls.Clear();
			step.Dock = DockStyle.Fill;
			PanelStep.Controls.Add(step);
			_currentStep = step;
			BackEnabled = GetStep(step.PreviousStep) != null;
			NextEnabled = true;
			Next.Text = step.IsFinishStep ? "Finish" : "Next >";
			step.RaiseShowStep(new ShowStepEventArgs(direction));
		}
	}

	/// <summary>One page of a wizard, linked to its neighbours by name.</summary>
	public class BaseStep : UserControl
	{
		private BaseWizard _wizard;

		protected readonly Label Description = new Label { Dock = DockStyle.Top, Height = 40, Text = "Enter Step Description Here" };

		public event ShowStepEventHandler ShowStep;

		public BaseStep()
		{
			Controls.Add(Description);
		}

		public BaseWizard Wizard => _wizard;

		public string StepTitle { get; set; }

		public string StepDescription
		{
			get { return Description.Text; }
			set { Description.Text = value; }
		}

		public string NextStep { get; set; }

		public string PreviousStep { get; set; }

		public bool IsFinishStep => NextStep == BaseWizard.FinishedStepName;

		internal void SetWizard(BaseWizard wizard)
		{
			if (_wizard == wizard)
				return;
			var old = _wizard;
			if (old != null)
				DetachWizard();
			_wizard = wizard;
			if (wizard != null)
				AttachWizard();
			OnWizardChanged(new ValueChangedEventArgs<BaseWizard>(old, wizard));
		}

		internal void RaiseShowStep(ShowStepEventArgs e) => OnShowStep(e);
		internal void RaiseNext() => OnNext();
		internal void RaiseBack() => OnBack();
		internal void RaiseFinish() => OnFinish();

		protected virtual void OnShowStep(ShowStepEventArgs e)
		{
			if (Wizard != null && !string.IsNullOrEmpty(StepTitle))
				Wizard.Title = StepTitle;
			ShowStep?.Invoke(this, e);
		}

		protected virtual void OnNext()
		{
		}

		protected virtual void OnBack()
		{
		}

		protected virtual void OnFinish()
		{
		}

		protected virtual void AttachWizard()
		{
		}

		protected virtual void DetachWizard()
		{
		}

		protected virtual void OnWizardChanged(ValueChangedEventArgs<BaseWizard> e)
		{
		}
	}
}
