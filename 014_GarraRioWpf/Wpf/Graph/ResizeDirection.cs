using System;

namespace GarraRio.Wpf.Graph.Annotations
{
    /// <summary>The edge (or edges) of a text annotation that a resize thumb drags.</summary>
    [Flags]
    internal enum ResizeDirection
    {
        None = 0,
        Top = 1,
        Bottom = 2,
        Left = 4,
        Right = 8,
    }
}
