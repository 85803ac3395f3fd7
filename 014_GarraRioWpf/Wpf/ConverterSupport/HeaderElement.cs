using System;
using System.Windows;
using GarraRio.Wpf.Viewports;

namespace ConverterSupport
{
    /// <summary>
    /// The header of a view in a viewport, which the user drags to tear the view off or dock it: what the
    /// viewports read of it as it is dragged (the view's id, its body, where it was grabbed and where it is to
    /// land) and how it docks.
    /// </summary>
    internal interface HeaderElement
    {
        Guid MemberId { get; }

        MemberBodyView MemberBody { get; }

        Point GrabPosition { get; }

        Point DropPosition { get; }

        void Dock();
    }
}
