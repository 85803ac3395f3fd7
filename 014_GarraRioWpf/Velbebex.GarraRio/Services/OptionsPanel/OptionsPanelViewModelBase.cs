using Velbebex.MVVM.Base;
using Velbebex.Services.Layouts;

namespace Velbebex.Services.OptionsPanel
{
    /// <summary>
    /// A panel the main window's options panel shows: the channel, timebase, trigger and tools' options.
    /// The panel is made when it opens and disposed when it closes.
    /// </summary>
    public abstract partial class OptionsPanelViewModelBase : ViewModelBase
    {
        /// <summary>
        /// The text that marks the panel as a beta feature; null or empty for a panel that is not one.
        /// </summary>
        public virtual string BetaFeature => null;

        /// <summary>Where the panel opens, as the layout gave it when the panel opened.</summary>
        public PanelPosition PanelsPosition { get; internal set; } = PanelPosition.Docked;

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
