/*
 * Holds an ordered list of balancing steps and moves through them, setting each step's Active,
 * Enabled and Finished flags and calling its callbacks. StartStep makes one step current: earlier
 * steps stay enabled, and later steps are cleared and disabled. FinishStep marks the current step
 * done and opens the next one. Reset or StartStep must run before CurrentStep or FinishStep is
 * used.
 */
using PropshaftBalancing.Analyser.Common;
using PropshaftBalancing.Controls;
using PropshaftBalancing.Properties;
using System.Collections.Generic;

namespace PropshaftBalancing.Analyser
{
    public class StepController
    {
        private readonly IBalanceUIControl _balanceUI;
        private readonly LinkedList<BalancingStep> _steps;
        private LinkedListNode<BalancingStep> _currentStep;

        public StepController(IBalanceUIControl balanceUI)
        {
            _balanceUI = balanceUI;
            _steps = new LinkedList<BalancingStep>();
        }
        /// <summary>
        /// Yields the steps lazily, so changing the list while enumerating throws.
        /// </summary>
        public IEnumerable<BalancingStep> Steps
        {
            get
            {
                foreach (BalancingStep step in _steps)
                    yield return step;
            }
        }

        public BalancingStep CurrentStep => _currentStep.Value;

        public void Add(BalancingStep step)
        {
            _steps.AddLast(step);
        }

        public void Clear()
        {
            _steps.Clear();
        }

        public void Reset()
        {
            // Needs at least one added step. It initialises the first step without running it.
            StartStep(_steps.First.Value, false);
        }

        public void StartStep(BalancingStep newStep, bool andStart = true)
        {
            LinkedListNode<BalancingStep> newStepNode = _steps.Find(newStep);
            if (_currentStep != null)
            {
                var previousStepRedo = _currentStep;
                while (previousStepRedo != null)
                {
                    // Walks back from the current step to the first one. If the requested step is
                    // among them, is finished and is not the last step, the user must confirm
                    // re-running it; declining leaves everything unchanged.
                    if (previousStepRedo.Value.Equals(newStepNode.Value) && previousStepRedo.Value.Finished &&
                        (previousStepRedo != _steps.Last) &&
                        !_balanceUI.ShowMessageBoxYesNo(Resources.StepControllerStartStepConfirmLoss, Resources.StepControllerRerunTest))
                        return;
                    previousStepRedo = previousStepRedo.Previous;
                }
            }

            _currentStep = newStepNode;
            _currentStep.Value.Active = true;
            _currentStep.Value.Enabled = true;
            _currentStep.Value.ClearResult?.Invoke();

            {
                // Earlier steps stay enabled so the user can return to them.
                var previousStep = _currentStep;
                while ((previousStep = previousStep.Previous) != null)
                {
                    previousStep.Value.Active = false;
                    previousStep.Value.Enabled = true;
                }
            }

            {
                // Every later step loses its result and finished flag, so the steps after a re-run
                // must be redone.
                var nextStep = _currentStep;
                while ((nextStep = nextStep.Next) != null)
                {
                    nextStep.Value.ClearResult?.Invoke();
                    nextStep.Value.Active = false;
                    nextStep.Value.Enabled = false;
                    nextStep.Value.Finished = false;
                }
            }
            // When andStart is true but the step has no RunStep, the step falls back to
            // InitialiseStep.
            if (andStart && _currentStep.Value.RunStep != null)
                _currentStep.Value.RunStep();
            else
                _currentStep.Value.InitialiseStep?.Invoke();
        }

        public void FinishStep()
        {
            if (_currentStep.Value.FinishedStep != null)
            {
                // A false return from FinishedStep keeps the step unfinished and current, with no
                // change to the next step.
                bool Tolerance = _currentStep.Value.FinishedStep();

                if (Tolerance == false)
                {
                    return;
                }
            }

            _currentStep.Value.Finished = true;
            // The next step is activated and initialised, but _currentStep still points at the
            // finished step until StartStep is called. On the last step, the step is only marked
            // finished.
            if (_currentStep.Next != null)
            {
                _currentStep.Value.Active = false;
                _currentStep.Next.Value.Active = true;
                _currentStep.Next.Value.Enabled = true;
                _currentStep.Next.Value.InitialiseStep?.Invoke();
            }
        }
    }
}
