using Velbebex.MVVM.Base;
using Velbebex.Services.Layouts;

namespace Velbebex.Services.OptionsPanel
{
    /// <summary>
    /// The base of an options panel's view model (the channel, timebase, trigger and tools' options): whether
    /// the panel shows a feature still in beta, and where the panels stand. The panel is made when it opens and
    /// disposed when it closes.
    /// </summary>
    public abstract partial class OptionsPanelViewModelBase : ViewModelBase
    {
        private string _betaFeature = string.Empty;

        /// <summary>
        /// The beta feature the panel offers; empty when it offers none.
        /// </summary>
        public string BetaFeature
        {
            get => _betaFeature;
            protected set => SetProperty(ref _betaFeature, value ?? string.Empty);
        }

        /// <summary>Where the options panels are shown, as the layout gave it when the panel opened.</summary>
        public PanelPosition PanelsPosition { get; internal set; } = LayoutPreferences.Instance.PanelsPosition;

        /// <summary>
        /// What the panel shows beside its own options: the view model of the area whose options these are;
        /// null when that area gives none.
        /// </summary>
        public object Options { get; protected set; }

        /// <summary>
        /// True when <paramref name="other"/> is the same panel: pressing the control that opened a panel
        /// again closes it.
        /// </summary>
        public virtual bool IsSamePanel(OptionsPanelViewModelBase other) => other != null && other.GetType() == GetType();
    }
}
