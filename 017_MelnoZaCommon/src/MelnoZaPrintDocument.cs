/*
 * Prints pages that share a fixed frame: a header with the application name, a block of company
 * and vehicle details, optional notes, a signature box, and a footer with a logo image, company
 * text, date and page number. Each page is laid out afresh in OnPrintPage from the public
 * properties and drawn through a RootControl over that page's margin bounds. The free band between
 * the details block and the notes is then passed to the virtual OnPrintPageContent, whose
 * hasMorePages result decides whether another page follows. The paper size is read from the common
 * "printing.papersize" option on construction and written back on every page.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Printing;
using System.Windows.Forms;

using MelnoZa.Common.Interfaces;
using Velbebex;
using Velbebex.Common;

using SimpleControls;
using Font = System.Drawing.Font;

namespace MelnoZa.Common
{
    /// <summary>
    /// Print document with a common header, company and vehicle details, notes and footer
    /// </summary>
    public class MelnoZaPrintDocument : PrintDocument
    {
        /// <summary>
        /// Footer template; its &lt;longdate&gt; and &lt;page&gt; tokens are the keys stored in
        /// m_lookup.
        /// </summary>
        public const string FooterRightText = "<longdate>  Page:<page>";
        public const string HeaderLeftText = "";
        public const string HeaderRightText = "";

        /// <summary>
        /// Built once per instance from resources and printed centered in the footer.
        /// </summary>
        private readonly string m_companyInfo = AppResources.GetString("CompanyName") + " - " + 
                                                AppResources.GetString("CompanyNumberAndWebAddress");

        private readonly Font m_companyInfoFont = new Font("Arial", 7);

        /// <summary>
        /// Falls back to the feature lookup when the resource lookup yields null; printed centered
        /// in the header.
        /// </summary>
        private readonly string m_packageName = AppResources.GetString("ApplicationName") 
            ?? MelnoZa.Common.Security.FeaturesLookup.GetInstance().GetFeature("ApplicationName");

        private readonly Pen m_headingPen;
        private readonly Font m_headerFooterFont = new Font("Arial", 9);
        private readonly Font m_headingFont = new Font("Arial", 11);
        private Font m_bodyFont = new Font("Arial", 8);

        /// <summary>
        /// Token-to-text table handed to m_parser. Dates are captured once in the constructor, so a
        /// document printed later still shows its creation date, while "&lt;page&gt;" is rewritten
        /// for each page.
        /// </summary>
        private readonly Dictionary<string, string> m_lookup;
        private readonly SimpleParser m_parser;
        /// <summary>
        /// Number of the page being printed; reset to 0 in OnBeginPrint and incremented at the
        /// start of each OnPrintPage, so the first page is 1.
        /// </summary>
        private int m_page;
        /// <summary>
        /// Rebuilt on every page because it is bound to that page's Graphics and margin bounds.
        /// </summary>
        private RootControl m_rootControl;


        public MelnoZaPrintDocument()
        {
            // Runs first so the margin computation below sees the paper size restored from the
            // saved option.
            this.SetupDefaultPageSettings();

            m_headingPen = new Pen(Color.Gray) {DashStyle = System.Drawing.Drawing2D.DashStyle.Dash};

            // Each margin is the larger of a fixed minimum and the printer's hard margin (the gap
            // between the paper edge and the printable area), in hundredths of an inch. Example: a
            // printable area starting at Left 25 gives left margin max(120, 25) = 120, while a
            // bottom hard margin of 40 gives max(30, 40) = 40.
            Padding margin30 = new Padding(120, 30, 120, 30);
            Padding printerMargin = new Padding((int)DefaultPageSettings.PrintableArea.Left,
                                                 (int)DefaultPageSettings.PrintableArea.Top,
                                                 (int)(DefaultPageSettings.PaperSize.Width - DefaultPageSettings.PrintableArea.Right),
                                                 (int)(DefaultPageSettings.PaperSize.Height - DefaultPageSettings.PrintableArea.Bottom));
            DefaultPageSettings.Margins.Top = Math.Max(margin30.Top, printerMargin.Top);
            DefaultPageSettings.Margins.Left = Math.Max(margin30.Left, printerMargin.Left);
            DefaultPageSettings.Margins.Bottom = Math.Max(margin30.Bottom, printerMargin.Bottom);
            DefaultPageSettings.Margins.Right = Math.Max(margin30.Right, printerMargin.Right);

            DocumentName = AppResources.GetString("VelbebexDiagnostics") + " - " +
                           MelnoZa.Common.Properties.Resources.Caption_PrintDocName;

            m_lookup = new Dictionary<string, string>();
            var now = DateTime.Now;
            m_lookup["<shortdate>"] = now.ToShortDateString();
            m_lookup["<longdate>"] = now.ToLongDateString();
            m_lookup["<page>"] = m_page.ToString();

            m_parser = new SimpleParser(m_lookup);
        }

        public Font HeadingFont
        {
            get { return m_headingFont; }
        }

        public Font BodyFont
        {
            get { return m_bodyFont; }
            set { m_bodyFont = value; }
        }

        #region public string Company
        private string m_company = string.Empty;

        public string Company
        {
            get { return m_company; }
            set { m_company = value; }
        }

        #endregion

        #region public string CompanyAddress
        private string m_companyAddress = string.Empty;

        public string CompanyAddress
        {
            get { return m_companyAddress; }
            set { m_companyAddress = value; }
        }

        #endregion

        #region public string CompanyLogotype
        private string m_companyLogotype = string.Empty;

        public string CompanyLogotype
        {
            get { return m_companyLogotype; }
            set { m_companyLogotype = value; }
        }

        #endregion

        #region public string CompanyTelephone
        private string m_companyTelephone = string.Empty;

        public string CompanyTelephone
        {
            get { return m_companyTelephone; }
            set { m_companyTelephone = value; }
        }

        #endregion

        #region public Color ForeColor
        private Color m_foreColor = Color.Black;

        public Color ForeColor
        {
            get { return m_foreColor; }
            set { m_foreColor = value; }
        }

        #endregion

        #region public string TestNotes
        private string m_testNotes = string.Empty;

        public string TestNotes
        {
            get { return m_testNotes; }
            set { m_testNotes = value; }
        }

        #endregion

        #region public string VehicleEngine
        private string m_vehicleEngine = string.Empty;

        public string VehicleEngine
        {
            get { return m_vehicleEngine; }
            set { m_vehicleEngine = value; }
        }


        #endregion

        #region public string VehicleID
        private string m_vehicleId = string.Empty;

        public string VehicleId
        {
            get { return m_vehicleId; }
            set { m_vehicleId = value; }
        }


        #endregion

        #region public bool VehicleIdCameFromObd
        private bool m_vehicleIdCameFromOBD = false;

        public bool VehicleIdCameFromObd
        {
            get { return m_vehicleIdCameFromOBD; }
            set { m_vehicleIdCameFromOBD = value; }
        }
        #endregion

        #region public string VehicleModel
        private string m_vehicleModel = string.Empty;

        public string VehicleModel
        {
            get { return m_vehicleModel; }
            set { m_vehicleModel = value; }
        }


        #endregion

        #region public string VehicleYear
        private string m_vehicleYear = string.Empty;

        public string VehicleYear
        {
            get { return m_vehicleYear; }
            set { m_vehicleYear = value; }
        }


        #endregion

        /// <summary>
        /// Returns a two-column row whose left half is empty and whose right half is a bordered
        /// signature box; the trailing ":\n " gives the box a second line to sign on.
        /// </summary>
        protected static SimpleControl CreatePoweredByAndSignature()
        {
            SimpleControl signature;
            signature = new SimpleLabel(MelnoZa.Common.Properties.Resources.Caption_Signature + ":\n ")
            {
                Name = MelnoZa.Common.Properties.Resources.Caption_Signature,
                BorderStyle = BorderStyle.FixedSingle
            };

            var signatureLayout = new DividingLayout(Orientation.Horizontal, "50%,50%", new SimpleControl[] { null, signature })
            {
                Name = MelnoZa.Common.Properties.Resources.Caption_SignatureLayout, AutoSizeHeight = true
            };

            return signatureLayout;
        }

        protected override void OnBeginPrint(PrintEventArgs args)
        {
            base.OnBeginPrint(args);

            // Restarting the count here makes a second print of the same document number its pages
            // from 1 again.
            m_page = 0;
        }

        /// <summary>
        /// Sealed so derived documents keep the common frame and change only the body through
        /// OnPrintPageContent and the detail and notes properties.
        /// </summary>
        protected sealed override void OnPrintPage(PrintPageEventArgs args)
        {
            base.OnPrintPage(args);
            args.Graphics.Save();

            ICommonOptions commonOpt = SimpleIoC.Current.Resolve<ICommonOptions>();
            // Stores the paper size in use so the next document created picks it up in
            // SetupDefaultPageSettings.
            commonOpt.Option("printing.papersize").Value = DefaultPageSettings.PaperSize.RawKind.ToString();

            // Updated before any text on this page is parsed, so the footer shows the current
            // number, e.g. the third call prints "Page:3".
            m_page ++;
            m_lookup["<page>"] = m_page.ToString();
            Rectangle marginBounds = args.MarginBounds;

            SimpleControl headerLeft = new SimpleLabel(m_parser.Parse(""), m_headerFooterFont){TextAlign = ContentAlignment.TopLeft};
            SimpleControl headerCenter = new SimpleLabel(m_parser.Parse(m_packageName), m_headerFooterFont){TextAlign =  ContentAlignment.TopCenter};
            SimpleControl headerRight = new SimpleLabel(m_parser.Parse(""), m_headerFooterFont){TextAlign =  ContentAlignment.TopRight};

            var headerLayout = new DividingLayout(Orientation.Horizontal, "25%,50%,25%", new SimpleControl[] { headerLeft, headerCenter, headerRight })
            {
                Name = MelnoZa.Common.Properties.Resources.MelnoZaPrintDocument_headerLayout
            };

            // The details block and notes are rebuilt on every page, so they repeat at the top and
            // bottom of each page.
            SimpleControl content = this.CreateContent();
            SimpleControl notes = this.OnPrintNotes();

            // Body order from top to bottom: details, a null gap that takes the remaining height,
            // notes, then the signature row.
            var contentLayout = new DividingLayout(Orientation.Vertical, "*,100%,*,*", new SimpleControl[] {content, null, notes, CreatePoweredByAndSignature()})
            {
                Name = MelnoZa.Common.Properties.Resources.MelnoZaPrintDocument_contentLayout
            };

            SimpleControl footerLeft = new SimpleImage(AppResources.GetImage("poweredby")){Name = AppResources.GetString("PoweredByVelbebex"), ImageLayout = SimpleImage.ImageLayouts.Stretch, Size = new Size(114,50)};
            SimpleControl footerCenter = new SimpleLabel(m_parser.Parse(m_companyInfo), m_companyInfoFont){Name = MelnoZa.Common.Properties.Resources.MelnoZaPrintDocument_footerCenter, TextAlign = ContentAlignment.TopCenter};
            SimpleControl footerRight = new SimpleLabel(m_parser.Parse(FooterRightText), m_companyInfoFont){Name = MelnoZa.Common.Properties.Resources.MelnoZaPrintDocument_footerRight, TextAlign = ContentAlignment.TopRight};

            // The null second child has a zero entry, leaving three equal columns for the logo,
            // the company text and the date and page.
            var footerLayout = new DividingLayout(Orientation.Horizontal, "33%,0,33%,33%", new SimpleControl[] { footerLeft, null, footerCenter, footerRight })
            {
                Name = MelnoZa.Common.Properties.Resources.MelnoZaPrintDocument_footerLayout,
                AutoSizeHeight = true
            };

            SimpleControl headingLine = new SimpleHorzLine(new Pen(Color.Black, 1)){Padding = new Padding(0,8,0,1), AutoSizeHeight = true};

            m_rootControl = new RootControl(args.Graphics, marginBounds);

            // Page stack from top to bottom: header, body, rule line, footer; it is attached to
            // m_rootControl and sized to it.
            SimpleControl allHeaders = new DividingLayout(m_rootControl, Orientation.Vertical, "35,100%,*,*", new SimpleControl[] { headerLayout, contentLayout, headingLine, footerLayout })
            {
                Location = Point.Empty, Size = m_rootControl.Size
            };

            // Layout has to run before Paint and before the positions below are read, since the
            // content and notes positions are set by layout.
            m_rootControl.Layout();
            m_rootControl.Paint();

            // Calculate the page content area.
            Rectangle contentBounds = new Rectangle(
                m_rootControl.Location.X,
                content.PointToRoot(content.Location).Y + content.Size.Height + 30,
                m_rootControl.Size.Width,
                content.PointToRoot(notes.Location).Y - (content.PointToRoot(content.Location).Y + content.Size.Height) - 30
                );

            bool hasMorePages;

            // The free band starts 30 units below the details block and ends 30 units above the
            // notes position mapped through content.PointToRoot. Example: details at Y 50 with
            // height 200 and notes at Y 900 give Y 280 and height 900 - 250 - 30 = 620.
            OnPrintPageContent(new PrintPageContentEventArgs(args, contentBounds), out hasMorePages);

            // True makes PrintDocument raise PrintPage again, which rebuilds the frame and
            // advances the page number.
            args.HasMorePages = hasMorePages;
        }

        protected override void OnEndPrint(PrintEventArgs args)
        {
            base.OnEndPrint(args);
        }

        /// <summary>
        /// The content yet to be printed is (e.MarginBounds.Left, result.Y) to (e.MarginBounds.Right, e.MarginBounds.Bottom)
        /// </summary>
        protected virtual Rectangle OnPrintPageContent(PrintPageContentEventArgs args, out bool hasMorePages)
        {
            // Default body: fills the free band gray with a black border and reports no further
            // pages, so a document that does not override this prints a single page.
            var g = args.Graphics;
            g.FillRectangle(new SolidBrush(Color.LightGray), args.ContentBounds);
            g.DrawRectangle(new Pen(Color.Black), args.ContentBounds);
            hasMorePages = false;
            return new Rectangle(args.ContentBounds.Location, Size.Empty); //result is unused
        }

        /// <summary>
        /// Returns a heading plus word-wrapped TestNotes in BodyFont. When the notes are null or
        /// empty it returns a layout with two null children, so the body keeps a notes slot that
        /// holds no text. Auto height lets the block grow with longer notes.
        /// </summary>
        protected SimpleControl OnPrintNotes()
        {
            var testNotesLabel = new SimpleLabel(MelnoZa.Common.Properties.Resources.Caption_Notes, HeadingFont);
            var testNotes = new SimpleLabel(TestNotes, BodyFont){WordWrap = true};

            SimpleControl notesLayout = string.IsNullOrEmpty(TestNotes)
                ? (SimpleControl) new DividingLayout(Orientation.Vertical, "0,0", new SimpleControl[2]) //empty layout with no children
                : new DividingLayout(Orientation.Vertical, "*,*", new SimpleControl[] {testNotesLabel, testNotes});

            notesLayout.AutoSizeHeight = true;

            return notesLayout;
        }

        /// <summary>
        /// When the saved option holds a value, it is read as a paper RawKind and matched against
        /// the printer's paper sizes. The first match becomes the default; with no match the
        /// current default paper size is kept.
        /// </summary>
        private void SetupDefaultPageSettings()
        {
            string valueStr = SimpleIoC.Current.Resolve<ICommonOptions>().Option("printing.papersize").Value.ToString();
            if (!string.IsNullOrEmpty(valueStr))
            {
                Int32 lValue = Convert.ToInt32(valueStr);
                PaperSize ps = DefaultPageSettings.PaperSize;

                foreach (PaperSize item in PrinterSettings.PaperSizes)
                {
                    if (item.RawKind == lValue)
                    {
                        ps = item;
                        break;
                    }
                }

                DefaultPageSettings.PaperSize = ps;
            }
        }

        /// <summary>
        /// Returns a layout consisting of the company information
        /// </summary>
        private DividingLayout CreateContent()
        {
            // The company name label is used only when no logo was loaded; see the first row of
            // the root layout below.
            var companyLabel = new SimpleLabel(Company, HeadingFont);
            SimpleLabel companyAddressLabel = null;
            SimpleLabel companyAddress = null;
            // Address and telephone are added only for non-empty values; their null label and
            // value slots leave those cells empty.
            if (CompanyAddress != string.Empty)
            {
                companyAddressLabel = new SimpleLabel(MelnoZa.Common.Properties.Resources.Caption_Address){TextAlign = ContentAlignment.TopRight};
                companyAddress = new SimpleLabel(CompanyAddress);
            }

            SimpleLabel companyTelLabel = null;
            SimpleLabel companyTel = null;
            if (CompanyTelephone != string.Empty)
            {
                companyTelLabel = new SimpleLabel(MelnoZa.Common.Properties.Resources.Caption_Telephone){TextAlign = ContentAlignment.TopRight};
                companyTel = new SimpleLabel(CompanyTelephone);
            }

            // Load company logotype.
            SimpleImage logotype = null;
            if (CompanyLogotype != string.Empty)
            {
                // Any exception while loading or scaling the image discards the logo, and the
                // company name is printed in its place.
                try
                {
                    logotype = new SimpleImage(CompanyLogotype);

                    // Either reduce the size to fit to 85% of printable area, or re-scale to 150 pixels high,
                    // whichever ends up with the smal scale factor.
                    float printableWidth = (DefaultPageSettings.PrintableArea.Width -
                        DefaultPageSettings.Margins.Left - DefaultPageSettings.Margins.Right) * 0.85f;
                    // Example: a printable width of 827 with 120 margins on each side gives (827 -
                    // 240) × 0.85 ≈ 499, so a logo 1000 wide gets scale ≈ 0.499.
                    if (logotype.PreferredWidth > printableWidth)
                    {
                        logotype.Scale = printableWidth / logotype.PreferredWidth;
                    }

                    if (logotype.PreferredHeight > 150)
                    {
                        // If the width step already shrank the logo, the height factor is
                        // multiplied in. Continuing the example, a preferred height of 400 gives
                        // 150 / 400 × 0.499 ≈ 0.187; with no width step, a logo 300 high gets 150
                        // / 300 = 0.5.
                        logotype.Scale = logotype.Scale < 1 ? 150f / logotype.PreferredHeight * logotype.Scale : 150f / logotype.PreferredHeight;
                    }

                    logotype.AutoSize = true;
                }
                catch (Exception)
                {
                    // Could probably not load the file.
                    logotype = null;
                }
            }

            var companyAddressLayout = new DividingLayout(Orientation.Horizontal, "*,50%,*,50%",
                new SimpleControl[] {companyAddressLabel, companyAddress, companyTelLabel, companyTel})
            {
                // The frame is drawn only when the address or the telephone is present.
                BorderStyle = (companyAddressLabel != null || companyTelLabel != null) ? BorderStyle.FixedSingle : BorderStyle.None,
                AutoSizeHeight = true
            };
            // Caption and value texts grow in step, one line each for every field that is present,
            // so each value lines up with its caption across the two columns. The model is always
            // the first value line, even when it is empty.
            string caption = MelnoZa.Common.Properties.Resources.Caption_Vehicle;
            string vehDetails = VehicleModel;
            if (!string.IsNullOrEmpty(VehicleEngine))
            {
                caption += Environment.NewLine + MelnoZa.Common.Properties.Resources.Caption_Engine;
                vehDetails += Environment.NewLine + VehicleEngine;
            }
            if (!string.IsNullOrEmpty(VehicleYear))
            {
                caption += Environment.NewLine + MelnoZa.Common.Properties.Resources.Caption_Year;
                vehDetails += Environment.NewLine + VehicleYear;
            }

            var vehicleVinLabel = string.Empty;
            // The VIN source note is set only when an ID is present; otherwise it stays empty.
            if (!string.IsNullOrEmpty(VehicleId))
            {
                caption += Environment.NewLine + MelnoZa.Common.Properties.Resources.Caption_ID;
                vehDetails += Environment.NewLine + VehicleId;

                if (VehicleIdCameFromObd)
                {
                    vehicleVinLabel = MelnoZa.Common.Properties.Resources.PrintedDocument_VIN_read_via_OBD;
                }
                else
                {
                    vehicleVinLabel = MelnoZa.Common.Properties.Resources.PrintedDocument_Manually_Entered;
                }
            }

            var vehicleCaption = new SimpleLabel(caption){TextAlign = ContentAlignment.TopRight};
            var vehicleDetails = new SimpleLabel(vehDetails);
            Padding labelPadding = vehicleDetails.Padding;
            // The details keep no bottom padding and the VIN note below keeps no top padding, so
            // the note sits directly under the ID line.
            vehicleDetails.Padding = new Padding(labelPadding.Left, labelPadding.Top, labelPadding.Right, 0);

            //Added for PCC-323 to print Vin label below Vin on printout.
            var vehevehicleVinLabelDetails = new SimpleLabel(vehicleVinLabel){Padding = new Padding(labelPadding.Left, 0, labelPadding.Right, labelPadding.Bottom),
            Font = new Font(vehicleDetails.Font.FontFamily, vehicleDetails.Font.SizeInPoints * 0.75f, vehicleDetails.Font.Style)};
            // The note uses three quarters of the details font size, e.g. 8 pt becomes 6 pt, and
            // is stacked beneath the details.
            var vehicleDetailWithVinName = new DividingLayout(Orientation.Vertical, "*,*", new SimpleControl[] { vehicleDetails, vehevehicleVinLabelDetails })
            {AutoSizeHeight = true, AutoSizeWidth = true, Padding = new Padding(0)};

            var vehicleDetailsLayout = new DividingLayout(Orientation.Horizontal, "*,50%,*,50%", new SimpleControl[] {vehicleCaption, vehicleDetailWithVinName})
                {
                    BorderStyle = BorderStyle.FixedSingle,
                    AutoSizeHeight = true
                };

            // Centers the logo between two empty columns of equal share.
            var contentLayout = new DividingLayout(Orientation.Horizontal, "50%,*,50%", new SimpleControl[] { null, logotype, null });
            contentLayout.AutoSizeHeight = true;
            // The first row is the centered logo when one loaded, else the company name.
            DividingLayout root = new DividingLayout(Orientation.Vertical, "*,*,*,*,*,*", new SimpleControl[]
                {logotype == null ? (SimpleControl)companyLabel : contentLayout, companyAddressLayout, null, vehicleDetailsLayout, null}) { AutoSizeHeight = true };
            return root;
        }
    }
}
