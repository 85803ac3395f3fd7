/*
 * Routed event data for a splitter drag, holding the splitter view, an offset and a handle state,
 * all set once in the constructor.
 */
using System.Windows;
using GarraRio.Wpf.Viewports.Grid;
using Velbebex.Common.Types.Views;

namespace ConverterSupport
{
	internal sealed class SplitterDragEventArgs : RoutedEventArgs
	{
		private readonly double offset;

		private readonly ViewportGridSplitterView splitterView;

		private readonly SplitterHandleState handleState;

		public double Offset => offset;

		public ViewportGridSplitterView SplitterView => splitterView;

		public SplitterHandleState HandleState => handleState;

		internal SplitterDragEventArgs(RoutedEvent routedEvent, ViewportGridSplitterView view, double position, SplitterHandleState state)
			: base(routedEvent)
		{
			splitterView = view;
			// The position argument is stored as Offset.
			offset = position;
			handleState = state;
		}
	}
}
