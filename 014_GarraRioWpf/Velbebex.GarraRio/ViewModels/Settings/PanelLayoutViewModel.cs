using System.Collections.Generic;
using Velbebex.MVVM.Base;
using Velbebex.Services.Layouts;

namespace Velbebex.ViewModels.Settings
{
    /// <summary>
    /// Where the options panels open: docked at the main window's side or in a dialog floating over it. The
    /// panels move at once; the layout keeps the choice.
    /// </summary>
    public sealed partial class PanelLayoutViewModel : ViewModelBase
    {
        private readonly LayoutPreferences _layout;

        public PanelLayoutViewModel(LayoutPreferences layout)
        {
            _layout = layout;
        }

        public IReadOnlyList<PanelPosition> Positions { get; } = new[] { PanelPosition.Docked, PanelPosition.FloatingDialog };

        public PanelPosition PanelsPosition
        {
            get => _layout.PanelsPosition;
            set
            {
                if (value == _layout.PanelsPosition)
                {
                    return;
                }

                _layout.PanelsPosition = value;
                RaisePropertyChanged();
            }
        }
    }
}
