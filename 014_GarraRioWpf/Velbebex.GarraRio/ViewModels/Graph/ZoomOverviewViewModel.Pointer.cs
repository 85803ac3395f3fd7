using System;
using System.Windows.Input;
using CommunityToolkit.Mvvm.Input;
using Velbebex.Common.Types.Mouse;
using Cursors = NorleFen.Drawing.Cursors;

namespace Velbebex.ViewModels.Graph
{
    /// <summary>
    /// The command ZoomOverviewView hands the mouse to, and the cursor it shows.
    /// </summary>
    public sealed partial class ZoomOverviewViewModel
    {
        /// <summary>
        /// The mouse over the overview: a press (Down), a move with the left button held (Primary), a release
        /// (Up), or a move without it or leaving (None).
        /// </summary>
        public ICommand MouseEvent { get; private set; }

        /// <summary>A slider let go: any drag of the outline ends.</summary>
        public ICommand ZoomSliderButtonRelease { get; private set; }

        public Cursors Cursor => (Cursors)Enum.Parse(typeof(Cursors), Pointer.ToString());

        partial void CreateInputCommands()
        {
            MouseEvent = new RelayCommand<MouseInput>(input => PointerAt(input.Position,
                (input.Buttons & MouseButtons.Down) != 0,
                (input.Buttons & (MouseButtons.Primary | MouseButtons.Up)) == MouseButtons.Primary));
            ZoomSliderButtonRelease = new RelayCommand<MouseButtons>(buttons => _dragFrom = null);
        }

        partial void PointerChanged() => RaisePropertyChanged(nameof(Cursor));
    }
}
