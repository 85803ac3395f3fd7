/*
 * Sizes the properties viewer, tools panel and progress bar so that together they fit the canvas
 * height. Size, scroll-extent and favourites-change events from the child controls all lead into
 * UpdateViewSizes. It compares the current heights with those of the last layout it applied, and
 * recomputes heights and margins only after a large enough change. The unload handler detaches the
 * same handlers that the constructor attaches.
 */
namespace GarraRio.Wpf.MainView
{
	using System.CodeDom.Compiler;
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Markup;

	using Velbebex.MVVM.Extensions;
	using Velbebex.ViewModels.ViewModels.MainView;
	using Velbebex.ViewModels.ViewModels.MainView.Properties;
	using Velbebex.ViewModels.ViewModels.MainView.Properties.Channels;

	using GarraRio.Wpf.Toolbars;

	using Action = System.Action;
	using Math = System.Math;

	internal sealed partial class PropertiesSheetView : UserControl, IComponentConnector
	{
		/// <summary>
		/// Height kept free on the canvas; it is subtracted only when capping the properties viewer
		/// height.
		/// </summary>
		private readonly double CANVAS_SLACK_VERTICAL = 28.0;
		/// <summary>
		/// Heights from the last applied layout. The first UpdateViewSizes call lays out only if a
		/// current height differs from these starting values by more than 29.
		/// </summary>
		private double lastCanvasHeight = 4.0;
		private double lastPropertiesViewerHeight = 4.0;
		private double lastProgressBarHeight = 26.0;
		private double lastToolsPanelHeight = 26.0;

		public PropertiesSheetView()
		{
			InitializeComponent();

			PropertiesViewer.SizeChanged += OnPropertiesViewerSizeChanged;
			Canvas.SizeChanged += OnCanvasSizeChanged;
			ProgressBar.SizeChanged += OnCanvasSizeChanged;
			PropertiesViewer.ScrollChanged += CanvasScrollChanged;
			ToolsPanel.FavouritesChanged += OnToolsPanelSizeChanged;

			ReferenceWaveformProperties.SizeChanged += ReferenceWaveformSizeChanged;
		}

		/// <summary>
		/// If a reference waveform was added, adjust the scroll bar to show the properties
		/// </summary>
		private void ReferenceWaveformSizeChanged(object sender, SizeChangedEventArgs e)
		{
			if (e.HeightChanged)
			{
				// Only growth scrolls to the bottom, so shrinking leaves the scroll position
				// alone.
				if (e.NewSize.Height > e.PreviousSize.Height)
				{
					PropertiesViewer.ScrollToBottom();
				}
			}
		}

		private void CanvasScrollChanged(object sender, ScrollChangedEventArgs e)
		{
			// Reacts only to extent height changes above 3, so plain scrolling, which moves the
			// offset but not the extent, causes no layout pass.
			if (Math.Abs(e.ExtentHeightChange) > 3.0)
			{
				UpdateViewSizes();
			}
		}

		private void OnCanvasSizeChanged(object o, System.EventArgs e) => UpdateViewSizes();

		private void OnToolsPanelSizeChanged() => UpdateViewSizes();

		private void UpdateViewSizes()
		{
			var canvasHeight = Canvas.ActualHeight;
			var propertiesViewerHeight = PropertiesViewer.ExtentHeight;
			var toolsPanelHeight = ToolsPanel.FullHeight;
			var progressBarHeight = ProgressBar.ActualHeight;

			// Only recalculate the view sizes when one of the heights moved beyond the threshold
			bool changed = Math.Abs(canvasHeight - lastCanvasHeight) > 29
				|| Math.Abs(lastPropertiesViewerHeight - propertiesViewerHeight) > 29
				|| Math.Abs(lastToolsPanelHeight - toolsPanelHeight) > 29
				|| Math.Abs(lastProgressBarHeight - progressBarHeight) > 29;
			if (!changed)
			{
				return;
			}

			// Records this pass's heights so the next call measures change against them.
			lastCanvasHeight = canvasHeight;
			lastPropertiesViewerHeight = propertiesViewerHeight;
			lastToolsPanelHeight = toolsPanelHeight;
			lastProgressBarHeight = progressBarHeight;

			// The progress bar is sized first. It keeps its own height when the room left after
			// the viewer, the tools and a 21 margin allows it, and otherwise drops to 10, or to
			// its own height if that is under 10. For canvas 300, viewer 300, tools 100 and bar
			// 26, the room is -121, so progress gets 10.
			double availHeight = canvasHeight - propertiesViewerHeight - toolsPanelHeight - 21;
			var progressHeight = Math.Min(progressBarHeight, Math.Max(availHeight, Math.Min(progressBarHeight, 10)));

			// The viewer is capped by what the canvas leaves after the slack, the progress height
			// and a 19 margin: in the same example, 300-28-10-19 gives 243.
			availHeight = canvasHeight - CANVAS_SLACK_VERTICAL - progressHeight - 19;
			double viewHeight = Math.Min(availHeight, propertiesViewerHeight);

			// The tools panel gets what remains below the viewer: 300-243-10-19 gives 28, under
			// its full 100.
			availHeight = canvasHeight - viewHeight - progressHeight - 19;
			var toolHeight = Math.Min(availHeight, toolsPanelHeight);

			PropertiesViewer.Height = viewHeight;
			ToolsPanel.Height = toolHeight;
			// The top margin equals the viewer height, so the tools panel sits directly below the
			// viewer, while the progress container is pinned near the canvas bottom.
			ToolsPanel.Margin = new Thickness(3.0, viewHeight, 3.0, 19.0);
			ProgressBarContainer.Height = progressHeight;
			ProgressBarContainer.Margin = new Thickness(3.0, canvasHeight - progressHeight - 21, 3.0, 3.0);

			// signal redraw
			Canvas.InvalidateVisual();
		}

		private void OnPropertiesViewerSizeChanged(object o, System.Windows.SizeChangedEventArgs e)
		{
			GridContainer.Width = 30;
		}


		private void OnPropertiesSheetUnloaded(object o, System.Windows.RoutedEventArgs e)
		{
			// Detaches each handler the constructor attached.
			PropertiesViewer.SizeChanged -= OnPropertiesViewerSizeChanged;
			ProgressBar.SizeChanged -= OnCanvasSizeChanged;
			PropertiesViewer.ScrollChanged -= CanvasScrollChanged;
			ToolsPanel.FavouritesChanged -= OnToolsPanelSizeChanged;

			ReferenceWaveformProperties.SizeChanged -= ReferenceWaveformSizeChanged;
			Canvas.SizeChanged -= OnCanvasSizeChanged;
		}
	}
}
