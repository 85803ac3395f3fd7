using System.Collections.Generic;
using Velbebex.Common.Types.SetupWizard;
using Velbebex.ViewModels.Dialogs.GuidedFlow;

namespace Velbebex.ViewModels.SetupWizard.TestSelection
{
    /// <summary>
    /// The setup wizard's first step: the user picks the guided test.
    /// </summary>
    public sealed partial class SetupWizardSelectTestViewModel : GuidedFlowStepViewModel
    {
        private TestSetup _selectedTest;

        public SetupWizardSelectTestViewModel(IReadOnlyList<TestSetup> tests)
            : base("SetupWizard_SelectTest")
        {
            Tests = tests;
        }

        public IReadOnlyList<TestSetup> Tests { get; }

        public TestSetup SelectedTest
        {
            get => _selectedTest;
            set
            {
                if (SetProperty(ref _selectedTest, value))
                {
                    RaiseCompletionChanged();
                }
            }
        }

        /// <summary>
        /// The step is done once a test is picked.
        /// </summary>
        public override bool IsComplete => SelectedTest != null;

        /// <summary>
        /// The picked test's type, for the views' texts.
        /// </summary>
        public TestType? SelectedTestType => SelectedTest?.Type;
    }
}
