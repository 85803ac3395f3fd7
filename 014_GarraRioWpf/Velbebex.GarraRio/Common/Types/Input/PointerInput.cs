using System;
using Velbebex.Common.Types.Drawing;

namespace Velbebex.Common.Types.Mouse
{
    /// <summary>
    /// The mouse buttons of a mouse event, and whether it is a press or a release.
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
        Primary = Left,
        Secondary = Right,
        Ternary = Middle,
        Down = 0x100,
        Up = 0x200,
    }

    /// <summary>
    /// A mouse event on a view, where it happened and with which buttons; <see cref="Delta"/> is the
    /// wheel's turn (or the click count where a view gives that).
    /// </summary>
    public sealed class MouseInput
    {
        public MouseInput(Point position, MouseButtons buttons, int delta)
        {
            Position = position;
            Buttons = buttons;
            Delta = delta;
        }

        public Point Position { get; }

        public MouseButtons Buttons { get; }

        public int Delta { get; }
    }
}

namespace Velbebex.Common.Types.Touch
{
    /// <summary>
    /// A touch or pen contact on a view, where it is and which contact it is.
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
