/*
 * Links a list of steps into a linear wizard: each step points to its neighbours and is then
 * registered under its Name.
 */
using System.Collections.Generic;
using System.Windows.Forms;

namespace MelnoZa.Common.WizardSteps
{
    public static class WizardExtensions
    {
        public static void InitializeWizardSteps(this TSWizards.BaseWizard wizard,
            IList<TSWizards.BaseStep> steps, string wizardTitle = null)
        {
            // An empty list throws here.
            wizard.FirstStepName = steps[0].Name;
            for (int i = 0; i < steps.Count; i++)
            {
                var step = steps[i];

                // The wizard title overrides each step's own title.
                step.StepTitle = wizardTitle ?? step.StepTitle ?? string.Empty;

                if (step.StepDescription == "Enter Step Description Here")
                {
                    step.StepDescription = string.Empty;
                }

                // The last step advances to "FINISHED"; the first step gets no PreviousStep.
                step.NextStep = i + 1 < steps.Count ? steps[i + 1].Name : "FINISHED";

                if (i > 0)
                {
                    step.PreviousStep = steps[i - 1].Name;
                }

                wizard.AddStep(step.Name, step);
            }
        }
    }
}
