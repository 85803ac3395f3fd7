using System;
using System.Windows.Input;
using CommunityToolkit.Mvvm.Input;
using Velbebex.MVVM.Base;
using Velbebex.ViewModels.MoreTools.Toolbar;

namespace Velbebex.ViewModels.MoreTools
{
    /// <summary>
    /// A tool of the More Tools panel (measurements, rulers, print, settings ...). A favourite tool shows in
    /// the tools panel of the properties sheet and in the favourites toolbar. Pressing it raises
    /// <see cref="Pressed"/>, which the main window and the area that owns the tool act on.
    /// </summary>
    public abstract partial class MoreToolsViewModelBase : ViewModelBase
    {
        private const string Suffix = "ToolsPanelViewModel";

        private bool _isFavourite;
        private bool _isAvailable = true;

        protected MoreToolsViewModelBase()
        {
            var name = GetType().Name;
            Key = name.EndsWith(Suffix, StringComparison.Ordinal) ? name.Substring(0, name.Length - Suffix.Length) : name;
            PressButton = new RelayCommand(() => Pressed?.Invoke(this), () => IsAvailable);
            ToggleFavourite = new RelayCommand(() => IsFavourite = !IsFavourite);
        }

        /// <summary>The tool's name, which the layout keeps for a favourite: "Measurements", "Print" ...</summary>
        public string Key { get; }

        /// <summary>Raised when the tool is pressed.</summary>
        public event Action<MoreToolsViewModelBase> Pressed;

        public bool IsFavourite
        {
            get => _isFavourite;
            set => SetProperty(ref _isFavourite, value);
        }

        /// <summary>False for a tool this program or its edition does not offer now; it cannot be pressed.</summary>
        public bool IsAvailable
        {
            get => _isAvailable;
            set
            {
                if (SetProperty(ref _isAvailable, value))
                    ((RelayCommand)PressButton).NotifyCanExecuteChanged();
            }
        }

        /// <summary>Opens the tool.</summary>
        public ICommand PressButton { get; }

        /// <summary>Makes the tool a favourite, or no longer one.</summary>
        public ICommand ToggleFavourite { get; }

        /// <summary>
        /// The tool's button in the favourites toolbar; null for a tool that has none there.
        /// </summary>
        public abstract ToolbarItemViewModelBase CreateToolbarItem();
    }
}
