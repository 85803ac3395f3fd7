using System.Windows.Input;
using Velbebex.MVVM.Base;

namespace Velbebex.ViewModels.Measurements
{
    /// <summary>
    /// An area's entry among the properties sheet's groups (masks, maths channels, reference waveforms, deep
    /// measure): clicking it shows the area's panel, as pressing the area's tool does.
    /// </summary>
    public abstract partial class PanelGroupViewModelBase : ViewModelBase
    {
        /// <param name="showPanel">The press of the area's tool, which shows the area's panel.</param>
        protected PanelGroupViewModelBase(ICommand showPanel)
        {
            ShowPanel = showPanel;
        }

        /// <summary>Presses the area's tool, which opens the area's panel in the main window's options panel.</summary>
        public ICommand ShowPanel { get; }

        /// <summary>The key of the group's title among the program's strings.</summary>
        public abstract string TitleResourceId { get; }

        /// <summary>The group's title, as the group's view shows it.</summary>
        public string Title => Velbebex.MVVM.Resources.Localizer.Text(TitleResourceId);
    }
}
