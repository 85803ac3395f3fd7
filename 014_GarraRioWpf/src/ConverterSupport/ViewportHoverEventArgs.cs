/*
 * Routed event data naming which viewport member type is hovered, set once at construction and
 * read-only afterwards.
 */
using System.Windows;
using NorleFen.Viewports.Enums;

namespace ConverterSupport
{
	internal sealed class ViewportHoverEventArgs : RoutedEventArgs
	{
		private readonly ViewportMemberType hovering;
		public ViewportMemberType Hovering => hovering;

		internal ViewportHoverEventArgs(RoutedEvent routedEvent, ViewportMemberType hovering)
			: base(routedEvent)
		{
			this.hovering = hovering;
		}
	}
}
