/*
 * Prints one page for a cylinder balance result: a heading with the plugin title, a pass or fail
 * caption, and the bar graph drawn in a 300-high band between them. A vertical dividing layout
 * positions the two labels and leaves an empty slot for the graph. The labels are painted first.
 * The graph rectangle is then derived from the title label's bottom edge, the clip is narrowed to
 * it, and the bar graph view prints itself inside.
 */
using SimpleControls;
using System.Drawing;
using System.Windows.Forms;
using MelnoZa.Common;

using Velbebex.Automotive;
using System.Drawing.Printing;

class CylinderBalancePrintDocument : MelnoZaPrintDocument
{
	#region Constructor

	private readonly BarGraphView _barGraphView;
	private readonly CylinderDataSet _dataSet;

	public CylinderBalancePrintDocument(CylinderDataSet dataSet, BarGraphView barGraphView)
	{
		DefaultPageSettings.PrinterResolution.Kind = PrinterResolutionKind.High;
		this._barGraphView = barGraphView;
		this._dataSet = dataSet;
	}

	#endregion

	#region Base class overriding

	protected override Rectangle OnPrintPageContent(PrintPageContentEventArgs e, out bool isLast)
	{
		isLast = false;
		Graphics g = e.Graphics;
		SimpleLabel titleLabel = new SimpleLabel(CylinderBalance.Properties.Resources.PluginTitle, this.HeadingFont);
		// A null dataset counts as a fail, as does one whose IsNormal is false.
		SimpleLabel resultLabel = new SimpleLabel(string.Format(CylinderBalance.Properties.Resources.CaptionResult, _dataSet != null && _dataSet.IsNormal ? CylinderBalance.Properties.Resources.MessagePass : CylinderBalance.Properties.Resources.MessageFail), this.HeadingFont);
		RootControl rootControl = new RootControl(g, e.ContentBounds);
		// The second slot is left empty and is 300 high, matching the graph rectangle built below.
		DividingLayout dividingLayout = new DividingLayout(rootControl, Orientation.Vertical, "*,300,*,30", new SimpleControl[4]
		{
	titleLabel,
	null,
	resultLabel,
	null
		});
		dividingLayout.Size = rootControl.Size;
		dividingLayout.AutoSizeHeight = true;
		// The height is cut back to the preferred height, so the returned rectangle covers only
		// the space the layout uses.
		dividingLayout.Size = new Size(dividingLayout.Size.Width, dividingLayout.PreferredHeight);
		rootControl.Paint();
		// The band starts at the title label's bottom edge, mapped to root coordinates and offset
		// by the root's location.
		Rectangle rect = new Rectangle(rootControl.Location.X, rootControl.Location.Y + titleLabel.PointToRoot(new Point(0, titleLabel.Size.Height)).Y, rootControl.Size.Width, 300);
		e.Graphics.Clip = new Region(rect);
		PaintBarGraph(new PrintPageContentEventArgs(e, rect));
		return new Rectangle(dividingLayout.Location, dividingLayout.Size);
	}

	#endregion

	#region Private methods

	private void PaintBarGraph(PrintPageContentEventArgs e)
	{
		if (_barGraphView != null)
		{
			Rectangle contentBounds = e.ContentBounds;
			// For example, a 2000-wide band gives an inset of 100. That shrinks the rectangle by
			// 100 per side horizontally and 50 per side vertically, before the view's margins are
			// removed.
			int inset = e.ContentBounds.Width / 20;
			contentBounds.Inflate(-inset, -inset / 2);
			contentBounds.Inflate(-_barGraphView.Margin.Horizontal, -_barGraphView.Margin.Vertical);
			_barGraphView.Print(e.Graphics, contentBounds);
		}
	}

	#endregion
}
