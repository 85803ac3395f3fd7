using System;
using System.Windows;
using GarraRio.Wpf.Viewports;

namespace ConverterSupport
{
    /// <summary>
    /// What the viewports read of a view's header as it is dragged: the view's id, its body, where it was
    /// grabbed and where it is to land, and how it docks.
    /// </summary>
    internal partial interface HeaderElement
    {
        Guid MemberId { get; }

        MemberBodyView MemberBody { get; }

        Point GrabPosition { get; }

        Point DropPosition { get; }

        void Dock();
    }
}
