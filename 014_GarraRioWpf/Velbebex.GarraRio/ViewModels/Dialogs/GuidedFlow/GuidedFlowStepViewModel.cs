using Velbebex.MVVM.Base;

namespace Velbebex.ViewModels.Dialogs.GuidedFlow
{
    /// <summary>
    /// A step of a guided flow (a tab of <see cref="TabbedLightboxViewModel"/>).
    /// </summary>
    public abstract partial class GuidedFlowStepViewModel : ViewModelBase
    {
        protected GuidedFlowStepViewModel(string titleResourceId)
        {
            TitleResourceId = titleResourceId;
        }

        /// <summary>
        /// The key of the step's title among the program's texts.
        /// </summary>
        public string TitleResourceId { get; }

        /// <summary>
        /// The step's title, as its tab shows it.
        /// </summary>
        public string Title => Velbebex.Resources.ResourceProvider.GetResourceString(TitleResourceId);

        /// <summary>
        /// Whether the user has given what the step asks, so that the flow may go past it.
        /// </summary>
        public virtual bool IsComplete => true;

        /// <summary>
        /// Runs each time the flow comes to the step, with what the steps before it hold now.
        /// </summary>
        protected internal virtual void OnEntered()
        {
        }

        /// <summary>
        /// Tells the flow that <see cref="IsComplete"/> may have changed.
        /// </summary>
        protected void RaiseCompletionChanged() => RaisePropertyChanged(nameof(IsComplete));
    }
}
