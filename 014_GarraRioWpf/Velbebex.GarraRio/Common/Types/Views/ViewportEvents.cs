namespace Velbebex.Common.Types.Views
{
    /// <summary>
    /// What a splitter of a viewport grid tells its grid as it is dragged: pressed, each move while held
    /// (<see cref="Waiting"/>), let go, or moved by its view model (<see cref="Loading"/>).
    /// </summary>
    public enum SplitterHandleState
    {
        Pressed,
        DragStarted,
        Waiting,
        Moved,
        DragCompleted,
        Loading,
    }
}

namespace Velbebex.Common.Types.Events
{
    using Velbebex.Common.Types.Drawing;
    using Velbebex.MVVM.Base;

    /// <summary>A view's header grabbed at a point of the screen, in the window it was in.</summary>
    public sealed class ViewsGrabEvent
    {
        public ViewsGrabEvent(int x, int y, object grabbedObject, object grabbedWindow)
        {
            Location = new Point(x, y);
            GrabbedObject = grabbedObject;
            GrabbedWindow = grabbedWindow;
        }

        public Point Location { get; }

        public object GrabbedObject { get; }

        public object GrabbedWindow { get; }
    }

    /// <summary>A grabbed view dragged to a point of the screen, with the window it moves.</summary>
    public sealed class ViewsMoveEvent
    {
        public ViewsMoveEvent(int x, int y, object movedObject, object movedWindow)
        {
            Location = new Point(x, y);
            MovedObject = movedObject;
            MovedWindow = movedWindow;
        }

        public Point Location { get; }

        public object MovedObject { get; }

        public object MovedWindow { get; }
    }

    /// <summary>A grabbed view let go at a point of the screen: the viewport under it may dock it.</summary>
    public sealed class ViewsDropEvent
    {
        public ViewsDropEvent(int x, int y, object toBeDocked)
        {
            Location = new Point(x, y);
            ToBeDocked = toBeDocked;
        }

        public Point Location { get; }

        public object ToBeDocked { get; }
    }

    /// <summary>Asks the window of a viewport grid to come to the front.</summary>
    public sealed class MakeViewTopmostEvent
    {
        public MakeViewTopmostEvent(ViewModelBase viewToBeMadeTopmost)
        {
            ViewToBeMadeTopmost = viewToBeMadeTopmost;
        }

        public ViewModelBase ViewToBeMadeTopmost { get; }
    }
}
