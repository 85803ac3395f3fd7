using System.Windows.Input;
using CommunityToolkit.Mvvm.Input;
using Velbebex.MVVM.Base;

namespace Velbebex.ViewModels.Measurements
{
    /// <summary>
    /// An area's entry among the properties sheet's groups (masks, maths channels, reference waveforms, deep
    /// measure): clicking it shows the area's panel.
    /// </summary>
    public abstract partial class PanelGroupViewModelBase : ViewModelBase
    {
        private bool _isPanelShown;

        /// <param name="showPanel">Shows the area's panel (its tool's press); without it, clicking sets <see cref="IsPanelShown"/>.</param>
        protected PanelGroupViewModelBase(ICommand showPanel = null)
        {
            ShowPanel = showPanel ?? new RelayCommand(() => IsPanelShown = true);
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
    }
}
