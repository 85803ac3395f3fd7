using System.Windows.Input;
using CommunityToolkit.Mvvm.Input;
using Velbebex.MVVM.Base;

namespace Velbebex.ViewModels.Measurements
{
    /// <summary>
    /// An area's entry among the options panel's groups (masks, maths channels, reference waveforms, deep
    /// measure): clicking it shows the area's panel.
    /// </summary>
    public abstract partial class PanelGroupViewModelBase : ViewModelBase
    {
        private bool _isPanelShown;

        protected PanelGroupViewModelBase()
        {
            ShowPanel = new RelayCommand(() => IsPanelShown = true);
        }

        /// <param name="showPanel">Shows the area's panel in the options panel.</param>
        protected PanelGroupViewModelBase(System.Action showPanel)
        {
            ShowPanel = new RelayCommand(showPanel);
        }

        /// <summary>Whether the area's panel is shown; the options panel follows it.</summary>
        public bool IsPanelShown
        {
            get => _isPanelShown;
            set => SetProperty(ref _isPanelShown, value);
        }

        public ICommand ShowPanel { get; }

        /// <summary>The key of the group's title among the program's strings.</summary>
        public abstract string TitleResourceId { get; }

        /// <summary>The group's title, as the group's view shows it.</summary>
        public string Title => Velbebex.MVVM.Resources.Localizer.Text(TitleResourceId);
    }
}
