/*
 * Declares what a container gives its simple controls: their collection, layout and repaint
 * invalidation, a Graphics, and mapping points to the root.
 */
using System.Collections.Generic;
using System.Drawing;

namespace SimpleControls
{
    public interface ISimpleContainer
    {
        ICollection<SimpleControl> Controls { get; }

        void InvalidateLayout();
        void InvalidateLayout(SimpleControl changedControl);

        void Invalidate();
        void Invalidate(Rectangle rectangle);
        Graphics CreateGraphics();
        Point PointToRoot(Point p);
    }
}
