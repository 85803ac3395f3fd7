/*
 * Prints a single-page battery test report. The constructor groups the result-reporting steps by
 * section. Each page call builds text panels for the battery, starter motor and charging system,
 * plus either a blank graph area or the extended drop results. It stacks these panels in a
 * vertical DividingLayout sized to its preferred height and paints them. For the full report,
 * DrawGraphImage renders a copy of the on-screen SignalView to a bitmap over the blank area, with
 * a legend beneath it.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Printing;
using System.Drawing;
using System.Windows.Forms;
using MelnoZa.Common;
using BrivaVik.Controls;
using BatteryTest;
using BatteryTest.Interfaces;
using SimpleControls;
using BatteryTest.Properties;

class BatteryTestPrintDocument : MelnoZaPrintDocument
{
    /// <summary>
    /// Source of the printed graph; when null, the graph area stays blank.
    /// </summary>
    private SignalView signalView;
    /// <summary>
    /// True prints the extended drop results where the graph would otherwise go.
    /// </summary>
    private bool resultsOnly;
    /// <summary>
    /// Report steps per section in their input order; filled once in the constructor and only read
    /// by the summary builders.
    /// </summary>
    private Dictionary<ResultSection, List<IProcessingStep>> processingSteps;

    public BatteryTestPrintDocument(IEnumerable<IProcessingStep> steps, bool resultsOnly, SignalView signalView)
    {
        // Asks the printer for its high resolution setting for every page of this document.
        this.DefaultPageSettings.PrinterResolution.Kind = PrinterResolutionKind.High;


        this.signalView = signalView;
        this.resultsOnly = resultsOnly;
        // Sort the processing steps into different sections
        this.processingSteps = new Dictionary<ResultSection, List<IProcessingStep>>();
        // Steps that do not implement IStepReport are dropped, so they appear in no section.
        foreach (IProcessingStep step in steps)
        {
            if (step is IStepReport)
            {
                IStepReport battResStep = step as IStepReport;
                List<IProcessingStep> existingList;
                // The first step seen for a section creates that section's list; later steps of
                // the same section are appended to it.
                if (!processingSteps.TryGetValue(battResStep.Section, out existingList))
                {
                    existingList = new List<IProcessingStep>();
                    processingSteps[battResStep.Section] = existingList;
                }
                existingList.Add(step);
            }
        }            
    }
  

    /// <summary>
    /// Builds, sizes and paints the whole report, then returns the area it used.
    /// </summary>
    protected override Rectangle OnPrintPageContent(PrintPageContentEventArgs e, out bool needsAnotherPage)
    {
        // Nothing below sets this flag, so the report fits on one page.
        needsAnotherPage = false;

        Graphics g = e.Graphics;

        SimpleLabel graphLabel;
        SimpleControl graphPanel;
        // Both branches replace BodyFont with 8 pt Arial. This must happen before the summary
        // panels are created, because each of them reads BodyFont.
        if (resultsOnly)
        {

            this.BodyFont = new Font("Arial", 8);
            graphLabel = new SimpleLabel(Resources.CaptionExtendedDropTest, this.HeadingFont);
            graphPanel = CreateExtendedDropSummary(e);
        }
        else
        {

            this.BodyFont = new Font("Arial", 8);
            graphLabel = new SimpleLabel("Graph", this.HeadingFont);
            graphPanel = CreateGraphSpacer(e);
        }
        SimpleLabel batteryLabel = new SimpleLabel(Resources.CaptionBattery, this.HeadingFont);
        SimpleLabel motorLabel = new SimpleLabel(Resources.CaptionStarterMotor, this.HeadingFont);
        SimpleLabel alternatorLabel = new SimpleLabel(Resources.CaptionChargingSystem, this.HeadingFont);

        SimpleControl batteryPanel = CreateBatterySummary(e);
        SimpleControl motorPanel = CreateMotorSummary(e);
        SimpleControl chargingPanel = CreateChargingSummary(e);

        RootControl root = new RootControl(g, e.ContentBounds);
        // Eight equal "*" entries, one per child: a heading and then its panel for the battery,
        // motor, charging and graph sections, top to bottom.
        DividingLayout layout = new DividingLayout(root, Orientation.Vertical, "*,*,*,*,*,*,*,*", new SimpleControl[]
            {
                batteryLabel, batteryPanel, 
                motorLabel, motorPanel, 
                alternatorLabel, chargingPanel,
                graphLabel, graphPanel
            });

        /* Layout logic. 
           Each layout sizes itself with AutoSizeHeight, so the layout is first
           given the size of the root, then resized vertically to its preferred size.
         * Then we draw
         * Finally we return the page space the layout took
         * */
        layout.Size = root.Size;
        // With AutoSizeHeight on, PreferredHeight reflects the content, so the next step shrinks
        // the layout to what the text needs rather than the full page.
        layout.AutoSizeHeight = true;

        // Hack: Set layout height to what it really needs.
        layout.Size = new Size(layout.Size.Width, layout.PreferredHeight);

        // Draw out the layout
        root.Paint();

        // draw graph
        if(!resultsOnly)
        {
            // The graph starts 6 units below the vertical middle of its heading in root
            // coordinates, is 145 tall and spans the full root width, so it overlaps the blank
            // spacer panel.
            Rectangle bounds = new Rectangle(root.Location.X, root.Location.Y + graphLabel.PointToRoot(new Point(0, graphLabel.Size.Height / 2)).Y + 6, root.Size.Width, 145);
            DrawGraphImage(g, e, bounds);
        }


        // Get the size the layout took up
        Rectangle usedSpace = new Rectangle(root.Location, layout.Size);

        // The location comes from root and the size from the shrunk layout, so the rectangle
        // reports only the height the content took.
        return usedSpace;
    }
    /// <summary>
    /// Renders a copy of the on-screen graph to a bitmap, scales it into space, and writes a legend
    /// under it. It does nothing when there is no source view, and it returns the Graphics it was
    /// given.
    /// </summary>
    protected Graphics DrawGraphImage(Graphics g, PrintPageContentEventArgs e, Rectangle space)
    {
        if (this.signalView != null)
        {
            // Working on a separate view means that hiding channels 2 and 3 for print happens on
            // the copy's channels, not the on-screen ones.
            SignalView printView = new SignalView();
            // The source channels are copied into an array so they can be read by index in the
            // loop.
            ISignalViewChannel[] channels = new ISignalViewChannel[this.signalView.Channel.Count];
            this.signalView.Channel.CopyTo(channels, 0);
            printView.ChannelCount = this.signalView.Channel.Count;




            // Channels 2 to 5 are used below, so the source view needs at least six channels.
            for (int i = 0; i < printView.ChannelCount; i++)
            {
                // Pen, visibility, signal, ranges and text are carried over for every channel, so
                // the printed curves match the screen.
                printView.Channel[i].Pen = channels[i].Pen;
                printView.Channel[i].Visible = channels[i].Visible;
                printView.Channel[i].Signal = channels[i].Signal;
                printView.Channel[i].RangeY = channels[i].RangeY;
                printView.Channel[i].RangeX = channels[i].RangeX;
                printView.Channel[i].Text = channels[i].Text;
            }
            // Channels 2 and 3 are left out of the print.
            printView.Channel[2].Visible = false;
            printView.Channel[3].Visible = false;
            //Remembering old width setting
            float currentWidth = printView.Channel[5].Pen.Width;

            // Channel 4 is drawn thin; channel 5 is thickened only for monochrome printers,
            // matching the "thin"/"thick" legend text.
            printView.Channel[4].Pen.Width = 1f;

            //Making current wider if not a color printer;
            if (!this.DefaultPageSettings.PrinterSettings.SupportsColor)
            {
                printView.Channel[5].Pen.Width = 4f;
            }
            //For Loop to add new AxesY, if any to signalviews axesY collection

            for (int j = 0; j < this.signalView.AxesY.Count - 1; j++)
            {
                // The last Y axis of the source view is not copied.
                printView.AxesY.Add(this.signalView.AxesY[j].Visible, this.signalView.AxesY[j].Position, this.signalView.AxesY[j].Font, this.signalView.AxesY[j].Color, this.signalView.AxesY[j].TextAlign);
                // The Y ranges are copied by the same index j used for the source axis.
                printView.AxesY[j].RangeY.High = this.signalView.AxesY[j].RangeY.High;
                printView.AxesY[j].RangeY.Low = this.signalView.AxesY[j].RangeY.Low;
            }



            // The view is drawn at a fixed 1000 × 250 and only scaled to the page in DrawImage, so
            // the result does not depend on printer resolution.
            printView.Width = 1000;
            printView.Height = 250;

            Bitmap image = new Bitmap(printView.Width, printView.Height);
            // Only the top 215 rows are rendered; the bottom 35-pixel strip of the bitmap stays
            // empty.
            Rectangle top = new Rectangle(0, 0, printView.Width, printView.Height - 35);
            printView.DrawToBitmap(image, top);
            // White becomes transparent so the page shows through the graph background.
            image.MakeTransparent(Color.White);


            // The 1000 × 250 bitmap is stretched or shrunk into space, for example into a
            // full-width, 145-tall band from OnPrintPageContent.
            g.DrawImage(image, space.X, space.Y, space.Width, space.Height);

            //Label
            string legend = this.DefaultPageSettings.PrinterSettings.SupportsColor ? "Blue Line: Voltage - Red Line: Current" : "Thin Line: Voltage - Thick Line: Current";
            // Colour printers get a legend naming the line colours; others get one naming thin and
            // thick lines.
            SizeF textSize = g.MeasureString(legend, System.Drawing.SystemFonts.DefaultFont);
            // The legend is centred under the image: with space.X 50, width 700 and a text width
            // of 200, it starts at 400 - 100 = 300.
            g.DrawString(legend, System.Drawing.SystemFonts.DefaultFont, System.Drawing.Brushes.Black, (space.X + space.Width / 2) - (textSize.Width / 2.0f), space.Y + space.Height);


            //Resetting old settings back in place. 
            printView.Channel[5].Pen.Width = currentWidth;
            // Channels 2 and 3 are set visible again on the copy after drawing.
            printView.Channel[2].Visible = true;
            printView.Channel[3].Visible = true;
        }
        return g;
    }
    /// <summary>
    /// Reserves blank room in the layout where DrawGraphImage later paints the graph.
    /// </summary>
    protected SimpleControl CreateGraphSpacer(PrintPageContentEventArgs e)
    {
        SimpleLabel filler = new SimpleLabel(string.Empty, this.BodyFont);
        DividingLayout filerPanel = new DividingLayout(Orientation.Horizontal, "*", new SimpleControl[] { filler });
        // The height is fixed at 100 and not auto-sized, while the width follows the layout.
        filerPanel.Size = new Size(1, 100);
        filerPanel.AutoSizeHeight = false;
        filerPanel.AutoSizeWidth = true;

        return filerPanel;
    }
    /// <summary>
    /// Builds two parallel text columns of descriptions and values for the battery section.
    /// </summary>
    protected SimpleControl CreateBatterySummary(PrintPageContentEventArgs e)
    {
        // Create results section
        string descriptionList = string.Empty;
        string valueList = string.Empty;
        // The indexer needs at least one Battery step; if none was given, a KeyNotFoundException
        // is thrown.
        foreach (IProcessingStep step in this.processingSteps[ResultSection.Battery])
        {
            IStepReport resultStep = step as IStepReport;
            if (resultStep != null)
            {
                descriptionList += resultStep.Description + Environment.NewLine;
                valueList += resultStep.StringValue + Environment.NewLine;

                // Steps with a comment add an empty description line and the comment in the value
                // column, keeping rows aligned. Example: "Voltage" / "12.6 V" with comment "Low"
                // gives the description lines "Voltage", "" and the value lines "12.6 V", "Low".
                IStepWithComment failStep = step as IStepWithComment;
                if (failStep != null)
                {
                    descriptionList += Environment.NewLine;
                    valueList += failStep.Comment + Environment.NewLine;
                }
            }
        }
        SimpleLabel descriptionLabel = new SimpleLabel(descriptionList, this.BodyFont) { AutoSize = true };
        SimpleLabel valueLabel = new SimpleLabel(valueList, this.BodyFont) { AutoSize = true };
        SimpleLabel OkValueLabel = new SimpleLabel("", this.BodyFont);
        // The battery layout gives the value column 50 % and also auto-sizes its width; the other
        // sections use 25 % for values and leave the width fixed.
        DividingLayout resultsSectionPanel = new DividingLayout(Orientation.Horizontal, "40%,50%,*", new SimpleControl[] { descriptionLabel, valueLabel, OkValueLabel });
        resultsSectionPanel.AutoSizeHeight = true;
        resultsSectionPanel.AutoSizeWidth = true;
        return resultsSectionPanel;
    }
    /// <summary>
    /// Same column building as the battery summary, for the Motor section.
    /// </summary>
    protected SimpleControl CreateMotorSummary(PrintPageContentEventArgs e)
    {
        // Create results section
        string descriptionList = string.Empty;
        string valueList = string.Empty;
        // Requires at least one Motor step, or the indexer throws.
        foreach (IProcessingStep step in this.processingSteps[ResultSection.Motor])
        {
            IStepReport resultStep = step as IStepReport;
            if (resultStep != null)
            {
                descriptionList += resultStep.Description + Environment.NewLine;
                valueList += resultStep.StringValue + Environment.NewLine;

                IStepWithComment failStep = step as IStepWithComment;
                if (failStep != null)
                {
                    descriptionList += Environment.NewLine;
                    valueList += failStep.Comment + Environment.NewLine;
                }
            }
        }
        SimpleLabel descriptionLabel = new SimpleLabel(descriptionList, this.BodyFont) { AutoSize = true };
        SimpleLabel valueLabel = new SimpleLabel(valueList, this.BodyFont) { AutoSize = true };
        SimpleLabel OkValueLabel = new SimpleLabel("", this.BodyFont);
        DividingLayout resultsSectionPanel = new DividingLayout(Orientation.Horizontal, "40%,25%,*", new SimpleControl[] { descriptionLabel, valueLabel, OkValueLabel });
        resultsSectionPanel.AutoSizeHeight = true;
        return resultsSectionPanel;
    }
    /// <summary>
    /// Same column building as the battery summary, for the Charging section.
    /// </summary>
    protected SimpleControl CreateChargingSummary(PrintPageContentEventArgs e)
    {
        // Create results section
        string descriptionList = string.Empty;
        string valueList = string.Empty;
        // Requires at least one Charging step, or the indexer throws.
        foreach (IProcessingStep step in this.processingSteps[ResultSection.Charging])
        {
            IStepReport resultStep = step as IStepReport;
            if (resultStep != null)
            {
                descriptionList += resultStep.Description + Environment.NewLine;
                valueList += resultStep.StringValue + Environment.NewLine;

                IStepWithComment failStep = step as IStepWithComment;
                if (failStep != null)
                {
                    descriptionList += Environment.NewLine;
                    valueList += failStep.Comment + Environment.NewLine;
                }
            }
        }
        SimpleLabel descriptionLabel = new SimpleLabel(descriptionList, this.BodyFont) { AutoSize = true };
        SimpleLabel valueLabel = new SimpleLabel(valueList, this.BodyFont) { AutoSize = true };
        SimpleLabel OkValueLabel = new SimpleLabel("", this.BodyFont);
        DividingLayout resultsSectionPanel = new DividingLayout(Orientation.Horizontal, "40%,25%,*", new SimpleControl[] { descriptionLabel, valueLabel, OkValueLabel });
        resultsSectionPanel.AutoSizeHeight = true;
        return resultsSectionPanel;
    }
    /// <summary>
    /// Builds the result columns for the extended drop section, which replace the graph when only
    /// results are printed.
    /// </summary>
    protected SimpleControl CreateExtendedDropSummary(PrintPageContentEventArgs e)
    {
        // Create results section
        string descriptionList = string.Empty;
        string valueList = string.Empty;
        List<IProcessingStep> processingStepList;
        // Unlike the other sections, a missing ExtendedDrop entry is allowed and yields empty
        // columns.
        if (this.processingSteps.TryGetValue(ResultSection.ExtendedDrop, out processingStepList))
        {
            foreach (IProcessingStep step in processingStepList)
            {
                IStepReport resultStep = step as IStepReport;
                if (resultStep != null)
                {
                    descriptionList += resultStep.Description + Environment.NewLine;
                    valueList += resultStep.StringValue + Environment.NewLine;

                    IStepWithComment failStep = step as IStepWithComment;
                    if (failStep != null)
                    {
                        descriptionList += Environment.NewLine;
                        valueList += failStep.Comment + Environment.NewLine;
                    }
                }
            }
        }
        SimpleLabel descriptionLabel = new SimpleLabel(descriptionList, this.BodyFont) { AutoSize = true };
        SimpleLabel valueLabel = new SimpleLabel(valueList, this.BodyFont) { AutoSize = true };
        SimpleLabel OkValueLabel = new SimpleLabel("", this.BodyFont);
        DividingLayout resultsSectionPanel = new DividingLayout(Orientation.Horizontal, "40%,25%,*", new SimpleControl[] { descriptionLabel, valueLabel, OkValueLabel });
        resultsSectionPanel.AutoSizeHeight = true;
        return resultsSectionPanel;
    }
}
