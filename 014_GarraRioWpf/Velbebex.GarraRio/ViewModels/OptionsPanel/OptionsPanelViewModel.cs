using System.Windows.Input;
using CommunityToolkit.Mvvm.Input;
using Velbebex.MVVM.Base;
using Velbebex.Services.Layouts;
using Velbebex.Services.OptionsPanel;

namespace Velbebex.ViewModels.OptionsPanel
{
    /// <summary>
    /// The main window's options panel: shows one panel at a time (a channel's, the timebase's, a tool's ...),
    /// where the layout puts the panels.
    /// </summary>
    public sealed partial class OptionsPanelViewModel : ViewModelBase
    {
        private readonly LayoutPreferences _layout;
        private OptionsPanelViewModelBase _panel;

        public OptionsPanelViewModel(LayoutPreferences layout)
        {
            _layout = layout;
            Close = new RelayCommand(ClosePanel);
            layout.PanelsPositionChanged += OnPanelsPositionChanged;
            ShouldDispose(System.Reactive.Disposables.Disposable.Create(() =>
            {
                layout.PanelsPositionChanged -= OnPanelsPositionChanged;
                ClosePanel();
            }));
        }

        /// <summary>The panel shown; null while the options panel is closed.</summary>
        public OptionsPanelViewModelBase Panel
        {
            get => _panel;
            private set
            {
                if (SetProperty(ref _panel, value))
                    RaisePropertyChanged(nameof(IsOpen));
            }
        }

        public bool IsOpen => Panel != null;

        public PanelPosition PanelsPosition => _layout.PanelsPosition;

        /// <summary>Closes the panel shown (a click outside it does).</summary>
        public ICommand Close { get; }

        /// <summary>
        /// Shows <paramref name="panel"/> in place of the panel shown; when that is the same panel, closes it
        /// instead, as pressing its toolbar button or tool again does. The panel not shown is disposed.
        /// </summary>
        public void Show(OptionsPanelViewModelBase panel)
        {
            if (panel.IsSamePanel(Panel))
            {
                panel.Dispose();
                ClosePanel();
                return;
            }

            ClosePanel();
            panel.PanelsPosition = _layout.PanelsPosition;
            Panel = panel;
        }

        private void ClosePanel()
        {
            var panel = Panel;
            Panel = null;
            panel?.Dispose();
        }

        private void OnPanelsPositionChanged(PanelPosition position)
        {
            if (Panel != null)
                Panel.PanelsPosition = position;
            RaisePropertyChanged(nameof(PanelsPosition));
        }
    }
}
