/*
 * Routed event data carrying a header element and a dock position, both fixed at construction and
 * exposed read-only.
 */
using System.Windows;
using Velbebex.Common.Types.Views;

namespace ConverterSupport
{
	internal sealed class DockRequestEventArgs : RoutedEventArgs
	{
		private readonly DockPosition position;
		private readonly HeaderElement request;
		public DockPosition Position => position;

		public HeaderElement Request => request;
		internal DockRequestEventArgs(RoutedEvent routedEvent, HeaderElement controller, DockPosition position)
			: base(routedEvent)
		{
			// The controller argument is stored as Request.
			request = controller;
			this.position = position;
		}
	}
}
