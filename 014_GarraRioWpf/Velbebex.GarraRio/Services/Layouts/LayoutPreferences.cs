using System;

namespace Velbebex.Services.Layouts
{
    /// <summary>
    /// The user's layout choices, shared by the views.
    /// </summary>
    public sealed class LayoutPreferences
    {
        private PanelPosition _panelsPosition = PanelPosition.Docked;

        public static LayoutPreferences Instance { get; } = new LayoutPreferences();

        /// <summary>
        /// Raised with the new position when the panels move.
        /// </summary>
        public event Action<PanelPosition> PanelsPositionChanged;

        /// <summary>
        /// Where the options panels are shown; setting another position tells <see cref="PanelsPositionChanged"/>.
        /// </summary>
        public PanelPosition PanelsPosition
        {
            get => _panelsPosition;
            set
            {
                if (_panelsPosition == value)
                {
                    return;
                }

                _panelsPosition = value;
                PanelsPositionChanged?.Invoke(value);
            }
        }
    }
}
