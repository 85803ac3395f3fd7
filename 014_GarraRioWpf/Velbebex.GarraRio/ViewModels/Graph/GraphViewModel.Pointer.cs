/*
 * Turns pointer input from the graph view into graph actions. Mouse buttons, touch and stylus all
 * map onto one press, move and release sequence. The wheel and double-click control zoom, and
 * enter and leave track hovering. CreateInputCommands must run before the view binds, or the
 * commands are null. The cursor follows Pointer, and PointerChanged tells the view to read it
 * again.
 */
using System;
using System.Windows.Input;
using CommunityToolkit.Mvvm.Input;
using Velbebex.Common.Types.Mouse;
using Velbebex.Common.Types.Touch;
using Cursors = NorleFen.Drawing.Cursors;

namespace Velbebex.ViewModels.Graph
{
    /// <summary>
    /// The commands GraphView hands the mouse, wheel, touch and stylus to, and the cursor it shows.
    /// </summary>
    public sealed partial class GraphViewModel
    {
        public ICommand MouseEvent { get; private set; }

        public ICommand WheelScrollEvent { get; private set; }

        public ICommand MouseDoubleClick { get; private set; }

        public ICommand EnterEvent { get; private set; }

        public ICommand LeaveEvent { get; private set; }

        public ICommand TouchEnterEvent { get; private set; }

        public ICommand TouchMoveEvent { get; private set; }

        public ICommand TouchLeaveEvent { get; private set; }

        /// <summary>The cursor over the graph: what a press there would do.</summary>
        public Cursors Cursor => (Cursors)Enum.Parse(typeof(Cursors), Pointer.ToString());

        partial void CreateInputCommands()
        {
            MouseEvent = new RelayCommand<MouseInput>(input =>
            {
                // Down is tested before Up, so input carrying both flags counts as a press. Input
                // carrying neither counts as a move.
                if ((input.Buttons & MouseButtons.Down) != 0)
                    Press(input.Position);
                else if ((input.Buttons & MouseButtons.Up) != 0)
                    Release(input.Position);
                else
                    Move(input.Position);
            });
            // Zooms in by 2 for a positive delta and out by 0.5 otherwise, so a zero delta also
            // zooms out.
            WheelScrollEvent = new RelayCommand<MouseInput>(input => ZoomAt(input.Position, input.Delta > 0 ? 2 : 0.5, 1));
            MouseDoubleClick = new RelayCommand<MouseInput>(input => ResetZoom.Execute(null));
            EnterEvent = new RelayCommand<object>(sender => Enter());
            LeaveEvent = new RelayCommand<object>(sender => Leave());
            // Touch has no buttons: entering presses at the touch point, moving drags, and leaving
            // releases.
            TouchEnterEvent = new RelayCommand<TouchInput>(touch => Press(touch.TouchLocation));
            TouchMoveEvent = new RelayCommand<TouchInput>(touch => Move(touch.TouchLocation));
            TouchLeaveEvent = new RelayCommand<TouchInput>(touch => Release(touch.TouchLocation));
        }

        /// <summary>
        /// Raises the change notification for Cursor, so the view picks up the new cursor whenever
        /// Pointer changes.
        /// </summary>
        partial void PointerChanged() => RaisePropertyChanged(nameof(Cursor));
    }
}
