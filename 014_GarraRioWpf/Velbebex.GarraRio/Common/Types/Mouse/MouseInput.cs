using System;
using Velbebex.Common.Types.Drawing;

namespace Velbebex.Common.Types.Mouse
{
    /// <summary>
    /// The mouse buttons of an input, and whether it pressed (<see cref="Down"/>) or released (<see cref="Up"/>)
    /// them; a move carries <see cref="None"/>.
    /// </summary>
    [Flags]
    public enum MouseButtons
    {
        None = 0,
        Left = 1,
        Right = 2,
        Middle = 4,
        XButton1 = 8,
        XButton2 = 16,
        Down = 32,
        Up = 64,
        Primary = Left,
        Secondary = Right,
        Ternary = Middle,
    }

    /// <summary>
    /// What a view hands its view model for the mouse: where (in device pixels), which buttons, and the wheel's
    /// turn (or the click count, where a view sends that).
    /// </summary>
    public sealed class MouseInput
    {
        public MouseInput(Point location, MouseButtons buttons, int delta)
        {
            Location = location;
            Buttons = buttons;
            Delta = delta;
        }

        public Point Location { get; }

        public MouseButtons Buttons { get; }

        public int Delta { get; }

        /// <summary>True when the input pressed a button.</summary>
        public bool IsDown => (Buttons & MouseButtons.Down) != 0;

        /// <summary>True when the input released a button.</summary>
        public bool IsUp => (Buttons & MouseButtons.Up) != 0;
    }
}

namespace Velbebex.Common.Types.Touch
{
    /// <summary>
    /// A touch or stylus contact: where (in device pixels) and which contact it is.
    /// </summary>
    public sealed class TouchInput
    {
        public TouchInput(Point touchLocation, int id)
        {
            TouchLocation = touchLocation;
            Id = id;
        }

        public Point TouchLocation { get; }

        public int Id { get; }
    }
}
