/*
 * Prints a compression test report page. A heading with the plugin title, a fixed 300-high band
 * and a pass/fail summary are stacked vertically and painted through a layout. The bar graph is
 * then printed into that band, with drawing clipped to it.
 */
using System.Drawing;
using System.Drawing.Printing;
using MelnoZa.Common;
using SimpleControls;

using CylinderCompression.Analyser;

using CylinderCompression.Properties;
using System.Windows.Forms;

class CompressionTestPrintDocument : MelnoZaPrintDocument
{
    readonly BarGraphView mBarGraph;
    readonly CompressionTestResult mResult;

    public CompressionTestPrintDocument(CompressionTestResult ctr, BarGraphView display)
    {
        this.mResult = ctr;
        this.mBarGraph = display;

        // Asks for high printer resolution in the default page settings, so each page printed from
        // this document starts with it.
        DefaultPageSettings.PrinterResolution.Kind = PrinterResolutionKind.High;
    }

    protected override Rectangle OnPrintPageContent(PrintPageContentEventArgs e, out bool saveGraphics)
    {
        saveGraphics = false;

        Graphics g = e.Graphics;
        SimpleLabel heading = new SimpleLabel(Resources.PluginTitle, this.HeadingFont);
        SimpleLabel summary = new SimpleLabel(string.Format(Resources.CaptionResult, this.mResult.Passed ? Resources.MessagePass : Resources.MessageFail), this.HeadingFont);

        RootControl root = new RootControl(g, e.ContentBounds);
        // The two null entries leave the 300 slot and the final 30 slot empty; the graph is drawn
        // into the 300 slot afterwards.
        DividingLayout layout = new DividingLayout(root, Orientation.Vertical, "*,300,*,30",
            new SimpleControl[4] { heading, 
                null, 
                summary,
                null });
        // The layout first gets the full root size so its preferred height is measured for the
        // page width. Its height is then cut down to that preferred height.
        layout.Size = root.Size;
        layout.AutoSizeHeight = true;
        layout.Size = new Size(layout.Size.Width, layout.PreferredHeight);
        
        root.Paint();

        // The band starts at the heading's bottom edge in root coordinates and is 300 high to
        // match the layout's fixed slot, so changing either means changing both.
        Rectangle graphArea = new Rectangle(root.Location.X, root.Location.Y + heading.PointToRoot(new Point(0, heading.Size.Height)).Y, root.Size.Width, 300);
        e.Graphics.Clip = new Region(graphArea);
        PrintGraph(new PrintPageContentEventArgs(e, graphArea));
       
        
        return new Rectangle(root.Location, layout.Size);
    }

    /// <summary>
    /// Does nothing without a graph. Otherwise it shrinks the band by width/20 on each side and
    /// half that at top and bottom; a band 800 wide and 300 high becomes 720 by 260. It then
    /// shrinks again by the graph's own margins.
    /// </summary>
    protected void PrintGraph(PrintPageContentEventArgs e)
    {
        if (mBarGraph == null)
            return;

        Rectangle target = e.ContentBounds;

        var hMargin = e.ContentBounds.Width / 20;
        target.Inflate(-hMargin, -hMargin / 2);

        target.Inflate(-mBarGraph.Margin.Horizontal, -mBarGraph.Margin.Vertical);
        
        mBarGraph.Print(e.Graphics, target);
    }
}
