using MelnoZa.Common;
using NoiseVibrationHarshness.Gui.FrequencyTracker.Controls;
using NoiseVibrationHarshness.Properties;
using SimpleControls;
using BrivaVik;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Printing;
using System.Windows.Forms;

/// <summary>
/// A <see cref="T:System.Drawing.Printing.PrintDocument"/> to print the HiForms form
/// </summary>
class PrintablesDocument : MelnoZaPrintDocument
{
    /// <summary>
    /// Heights below are in the page's own layout units; each printable is first given TitleHeight
    /// and then grown or replaced by type.
    /// </summary>
    private const int TitleHeight = 260;
    private const int TextLineHeight = 200;

    #region members
    private Rectangle m_printRectangle;
    private int m_currentPage;
    private readonly List<IPrintable> m_printList = new List<IPrintable>();
    #endregion
    #region c'tor
    /// <summary>
    /// Initializes a new instance of the <see cref="PrintablesDocument"/> class.
    /// </summary>
    internal PrintablesDocument()
    {
        DefaultPageSettings.PrinterResolution.Kind = PrinterResolutionKind.High;

        m_printRectangle = new Rectangle(new Point(0, 0), new Size(0, 0));
    }
    #endregion

    #region public methods
    /// <summary>
    /// Add a new printable
    /// </summary>
    /// <param name="print">The printable</param>
    public void AddPrintable(IPrintable print)
    {
        m_printList.Add(print);
    }

    #endregion

    #region overridden protected methods
    /// <summary>
    /// This member overrides OnBeginPrint from PrintDocument.
    /// </summary>
    /// <param name="e">A PrintEventArgs that represents the event data.</param>
    protected override void OnBeginPrint(PrintEventArgs e)
    {
        //init starting page index
        base.OnBeginPrint(e);

        // Reset on every print run so a second print of the same document starts again at page
        // one.
        m_currentPage = 0;
    }

    /// <summary>
    /// Called when printing is needed
    /// </summary>
    /// <param name="e">The page content event data.</param>
    /// <param name="hasMorePage">Set when another page follows.</param>
    /// <returns>The printed area.</returns>
    protected override Rectangle OnPrintPageContent(PrintPageContentEventArgs e, out bool hasMorePage)
    {
        var g = e.Graphics;
        //init starting page index and clipping (by default no clipping)
        m_printRectangle = new Rectangle(new Point(0, 0), new Size(0, 0));

        //title
        var lblMainHeader = new SimpleLabel(Resources.VibrationPrintHeader, HeadingFont);

        //preferred size
        var container = new RootControl(g, e.ContentBounds);
        // Header takes the first row; the layout height follows the header's preferred height,
        // which the returned area then reports.
        var layout = new DividingLayout(container, Orientation.Vertical, "*,300,*,30", lblMainHeader, null) {AutoSizeHeight = true, Size = new Size(container.Size.Width, container.PreferredHeight)};

        container.Paint();
        // Space left under the heading, used as the page height when deciding the split.
        var freeSpace = container.Size.Height - lblMainHeader.Size.Height;
        var oneMorePage = false;
        // Also assigns every printable its Page and PrintHeight, so it must run before any
        // PrintItem call.
        var hasMorePages = HasMorePage(m_printList, freeSpace);
        if (hasMorePages)
            oneMorePage = true;
       
        m_currentPage++;
        int padding = 0;
        foreach (var print in m_printList)
        {
            // The first item of a two-page run gets no padding, so it starts right under the
            // heading.
            if (oneMorePage)
                oneMorePage = false;
            else
                padding = padding + m_printRectangle.Height;

            m_printRectangle = PrintItem(e, container, lblMainHeader, print, hasMorePages, m_currentPage, m_printRectangle,padding);
        }

        // Only ever one extra page: after page 2 printing stops even if items would still
        // overflow.
        hasMorePage = hasMorePages && m_currentPage == 1;
        return new Rectangle(container.Location, layout.Size);
    }

    /// <summary>
    /// Assigns each printable its height and page and tells whether a second page is needed
    /// </summary>
    /// <param name="printables">The printables.</param>
    /// <param name="pageHeight">The free height of a page.</param>
    /// <returns>True when a second page is needed.</returns>
    private static bool HasMorePage(IEnumerable<IPrintable> printables, int pageHeight)
    {
        var hasMorePages = false;
        var channelCount = 0;
        int index = TitleHeight;
        foreach (var print in printables)
        {
            print.Page = 1;
            print.PrintHeight = TitleHeight;

            //report control
            if (print is SimpleVibrationReportControl report && report.UnknownEnabled)
            {
                // An enabled unknown section doubles the report's height and always forces a
                // second page.
                index += TitleHeight;
                print.PrintHeight += TitleHeight;
                hasMorePages = true;
            }

            //time domain graph
            if (print is TimeDomainGraph control)
            {
                // Replaces the TitleHeight set above, so a report height grown earlier in this
                // pass is not kept here.
                print.PrintHeight = TitleHeight + 10;
                index += 10;
                channelCount = control.GraphCount;
                // More than two graphs take a second title height and force a second page.
                if (control.GraphCount > 2)
                {
                    hasMorePages = true;
                    index += TitleHeight;
                    print.PrintHeight += TitleHeight;
                }
                
            }

            //ChannelInfoForm
            if (print is ChannelInfoForm)
            {
                var temp = ((ChannelInfoForm)print);

                channelCount = temp.ChannelCount;
                // Up to two channels take two thirds of a title height; for example 260 * 2 / 3 =
                // 173 with integer division.
                print.PrintHeight = channelCount > 2 ? TitleHeight : TitleHeight * 2 / 3;
                // Goes to page 2 when it would reach or pass the free page height; for example
                // with index 530 and height 260 it needs more than 790 free.
                print.Page = (pageHeight>index + print.PrintHeight ) ? 1 : 2;
                index += print.PrintHeight;
            }

            //time signal control
            if (print is TimeSignalControl)
            {

                // Once a second page is needed, for any reason, the time signal always goes on
                // page 2.
                if (pageHeight < (index + TextLineHeight ))
                    hasMorePages = true;
                print.PrintHeight = TextLineHeight;
                print.Page = hasMorePages ? 2 : 1;
                index += print.PrintHeight;
            }
        }

        // Forces a second page when title, channel info and one text line cannot fit together;
        // with three or more channels that needs more than 720.
        if (pageHeight < TitleHeight + (channelCount < 3 ? TitleHeight*2/3 : TitleHeight) + TextLineHeight)
            hasMorePages = true;

        return hasMorePages;
    }

    /// <summary>
    /// Prints a printable when it belongs to the given page
    /// </summary>
    /// <param name="args">The page content event data.</param>
    /// <param name="container">The root container.</param>
    /// <param name="heading">The heading label.</param>
    /// <param name="print">The printable.</param>
    /// <param name="hasMultiplePages">Whether the document has more than one page.</param>
    /// <param name="page">The current page.</param>
    /// <param name="lastRectangle">The area of the previous printable.</param>
    /// <param name="padding">The offset below the heading.</param>
    /// <returns>The printed area, empty when nothing was printed.</returns>
    private static Rectangle PrintItem(PrintPageContentEventArgs args, RootControl container, SimpleLabel heading, IPrintable print, bool hasMultiplePages, int page, Rectangle lastRectangle, int padding)
    {
        var y = container.Location.Y + heading.Size.Height + padding;
        var height = print.PrintHeight;
        var area = new Rectangle(container.Location.X, y, container.Size.Width, height);
        Rectangle printRectangle = new Rectangle(0, 0, 0, 0);
        if (page == print.Page)
        {
            print.Print(args.Graphics, area);
            printRectangle = area;

            // Adds 20 below a time domain graph so the next item does not touch it.
            if (print is TimeDomainGraph)
            {
                printRectangle = new Rectangle(printRectangle.X, printRectangle.Y, printRectangle.Width, printRectangle.Height + 20);
            }

        }
        return printRectangle;
    }

    #endregion
}
