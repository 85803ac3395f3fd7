using Velbebex.MVVM.Base;
using Velbebex.Services.Layouts;

namespace Velbebex.Services.OptionsPanel
{
    /// <summary>
    /// The base of an options panel's view model: whether the panel shows a feature still in beta,
    /// and where the panels stand (the user's layout choice).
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

        /// <summary>
        /// Where the options panels are shown now.
        /// </summary>
        public PanelPosition PanelsPosition => LayoutPreferences.Instance.PanelsPosition;
    }
}
