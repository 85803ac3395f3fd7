/*
 * Draws a bar chart control in which each item of Data becomes a bar scaled against one of two Y
 * axes: the acceleration axis, or the microphone axis when the item's IsMic flag is set. A change
 * to Data rebuilds one caption label per item. Each Invalidate recomputes the layout of title,
 * axes, labels and plot area through OnInvalidated, unless layout is already running. Painting
 * then fills the background, the child labels and axes, the grid, the bars and the border, in that
 * order. Each paint records every drawn bar's rectangle, so a later left click can raise
 * BarClickedEvent for the item under the pointer. Print reuses the same paint path on a given
 * Graphics after switching fonts and resizing the control to the target area.
 */
using System;
using System.ComponentModel;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

using BrivaVik;
using BrivaVik.Controls;
using BrivaVik.Ranges;
using BrivaVik.Units;

using Velbebex.Automotive;
using Velbebex.Automotive.DSP;

using SimpleControls;

using MelnoZa.Common.Controls;
using TorleLia.SimpleControls;
using PointF = System.Drawing.PointF;

namespace MelnoZa.Common
{
    public partial class BarGraphView<T> : Control, ISimpleContainer, IPrintable
    {
        /// <summary>
        /// Handlers receive this control and the item whose bar rectangle, as recorded by the most
        /// recent paint, contains the click point.
        /// </summary>
        public delegate void OnHelpClickedPoint(Control sender, BarGraphData<T> id);
        public event OnHelpClickedPoint BarClickedEvent;

        public enum AutoScaleModes
        {
            Free,
            Grow
        }

        /// <summary>
        /// Placed along the bottom edge of the control by LayoutElements, and only while at least
        /// one data label exists.
        /// </summary>
        private readonly SimpleControls.SimpleLabel counterLegendLabel;

        /// <summary>
        /// Used only by PaintErrorMessage, together with the light gray overlay brush below, whose
        /// alpha of 127 out of 255 lets the plot show through about half.
        /// </summary>
        private readonly FontEXDrawable errorTextDrawable;

        private readonly Brush errorOverlayBrush;

        private readonly SimpleLabel titleLabel;

        private readonly SimpleLabel labelX;

        private readonly SimpleLabel labelY;

        private readonly Brush minMaxTextBrush;

        private readonly Font minMaxFont;

        /// <summary>
        /// Holds the CounterOver value recorded at the last paint in which the item's CounterValue
        /// changed. It is indexed like Data and grown by PaintBars when Data has more items.
        /// </summary>
        private int[] counterOverSnapshot;

        /// <summary>
        /// Running extremes of each item's Variation across successive paints. The maximum starts
        /// at 0 and the minimum at 1. Both are reset to these start values for every item whenever
        /// any drawn item has no Variation or has a CounterOver below 10.
        /// </summary>
        private double[] variationMax;
        private double[] variationMin;

        /// <summary>
        /// Last CounterValue seen for each item. A change in this value restarts the decay of the
        /// item's second bar segment in PaintBars.
        /// </summary>
        private int[] counterValueSnapshot;

        /// <summary>
        /// Chosen by PaintBars as the largest size from 20 down to 10 at which the widest value
        /// text fits in 40% of a bar. It is used for the text of the second bar segment.
        /// </summary>
        private Font statsFont;

        /// <summary>
        /// Cleared by every explicit range assignment and by every change of the acceleration
        /// range, so auto-scaling stays off once a range is set by hand.
        /// </summary>
        private bool autoScale;

        /// <summary>
        /// Emptied and refilled on each PaintBars call. Keys are the item instances themselves, so
        /// Data must not hold the same item twice: Dictionary.Add throws on a repeated key.
        /// </summary>
        private readonly Dictionary<BarGraphData<T>, Rectangle> barRectangles;

        private readonly List<SimpleControl> simpleControls;
        /// <summary>
        /// Holds one label per Data item, in Data order. OnDataChanged replaces the whole array,
        /// and LayoutElements positions its entries under the bars.
        /// </summary>
        private SimpleLabelEx<T>[] dataLabels;

        private BorderStyle borderStyle;

        private Brush backBrush;

        /// <summary>
        /// Computed by LayoutElements and read during painting. PaintBar also reads it to centre
        /// the caption of a bar that is taller than the plot.
        /// </summary>
        private Rectangle plotArea;

        private BrivaVik.Controls.Grid grid;

        private Pen forePen;

        private bool valuesVisible;

        private bool shrinkTextToFit;

        private Axis accelAxisY;
        private Axis micAxisY;

        /// <summary>
        /// Lower bound applied to the width of each visible axis in LayoutElements. A value of 0
        /// lets each axis take its preferred width.
        /// </summary>
        private int minimumAxisWidth;

        private ListOfChangeables<BarGraphData<T>> data;

        protected Dictionary<BarGraphData<T>, Rectangle> BarRectangles
        {
            get
            {
                return barRectangles;
            }
        }

        protected List<SimpleControl> SimpleControls
        {
            get
            {
                return simpleControls;
            }
        }

        protected SimpleLabelEx<T>[] DataLabels
        {
            get
            {
                return dataLabels;
            }
            set
            {
                dataLabels = value;
            }
        }

        private Color highContrastTextColor;

        private Color lowContrastTextColor;

        /// <summary>
        /// Compared with the weighted luminance in GetContrastColor. The default of 130 is on the
        /// 0–255 channel scale.
        /// </summary>
        private int textColorContrastThreshold;

        private int page;

        private int printHeight;

        /// <summary>
        /// Set by callers. When true, PaintErrorMessage draws ErrorMessage and washes the plot area
        /// with the gray overlay.
        /// </summary>
        private bool errorOccurred;

        /// <summary>
        /// Read when labels are built and when they are laid out. A change takes effect at the next
        /// Data change and the next layout, not at once.
        /// </summary>
        private bool displaySimpleTitles;

        private bool displayMinMax;

        private bool showStats;

        private Font dataCaptionFont;

        private string errorMessage;

        /// <summary>
        /// Re-entry guard shared by LayoutElements and OnDataChanged.
        /// </summary>
        private bool layoutSuspended;

        public bool ShrinkTextToFit
        {
            get { return shrinkTextToFit; }
            set { shrinkTextToFit = value; }
        }

        public SimpleLabelConfig Title
        {
            get
            {
                return new SimpleLabelConfig(titleLabel);
            }
        }

        public SimpleLabelConfig LabelX
        {
            get
            {
                return new SimpleLabelConfig(labelX);
            }
        }

        public SimpleLabelConfig LabelY
        {
            get
            {
                return new SimpleLabelConfig(labelY);
            }
        }

        public SimpleLabelConfig CounterLegendTest
        {
            get
            {
                return new SimpleLabelConfig(counterLegendLabel);
            }
        }

        public Axis AccelAxisY
        {
            get { return accelAxisY; }
            private set { accelAxisY = value; }
        }

        public Axis MicAxisY
        {
            get { return micAxisY; }
            private set { micAxisY = value; }
        }

        public int MinimumAxisWidth
        {
            get
            {
                return minimumAxisWidth;
            }
            set
            {
                minimumAxisWidth = value;
            }
        }

        public BorderStyle BorderStyle
        {
            set
            {
                borderStyle = value;
                // The window is recreated so that CreateParams is read again and the new border
                // style is applied.
                RecreateHandle();
                Invalidate();
            }
        }

        [DefaultValue(null)]
        public Grid Grid
        {
            set
            {
                // Repaints only when a different Grid instance is assigned.
                if (grid != value)
                {
                    grid = value;
                    Invalidate();
                }
            }
        }

        [Browsable(true)]
        public RangeD AccelRangeY
        {
            get
            {
                return AccelAxisY.Range;
            }
            set
            {
                // A null range is refused. Low and High are then copied into the existing Range
                // object instead of storing value, which keeps the RangeChanged handler attached
                // in the constructor connected. Auto-scaling is switched off even when the values
                // already match.
                if (value == null)
                {
                    throw new ArgumentNullException("value");
                }
                autoScale = false;
                if (AccelAxisY.Range != value)
                {
                    AccelAxisY.Range.Set(value.Low, value.High);
                }
            }
        }

        [Browsable(true)]
        public RangeD MicRangeY
        {
            get
            {
                return MicAxisY.Range;
            }
            set
            {
                // Same copy-into-existing rule as AccelRangeY. No Changed handler is attached to
                // the microphone range in this class.
                if (value == null)
                {
                    throw new ArgumentNullException("value");
                }
                autoScale = false;
                if (MicAxisY.Range != value)
                {
                    MicAxisY.Range.Set(value.Low, value.High);
                }
            }
        }

        [DefaultValue(true)]
        public bool AutoScale
        {
            set
            {
                // AutoScaleYNow runs only when the flag goes from false to true.
                if (autoScale != value)
                {
                    autoScale = value;
                    if (autoScale)
                    {
                        AutoScaleYNow();
                    }
                }
            }
        }

        public AutoScaleModes AutoScaleMode
        {
            set
            {
            }
        }

        public ListOfChangeables<BarGraphData<T>> Data
        {
            get
            {
                return data;
            }
            private set
            {
                data = value;
            }
        }

        public bool ValuesVisible
        {
            set
            {
                if (valuesVisible != value)
                {
                    valuesVisible = value;
                    Invalidate();
                }
            }
        }

        public UnitBase AccelUnit
        {
            get
            {
                return AccelAxisY.Unit;
            }
            set
            {
                // A null unit hides the axis, and LayoutElements then gives it zero width. Values
                // are shown without a unit prefix only when the unit is
                // SiAccelerationBase.Instance.
                AccelAxisY.Visible = value != null;
                AccelAxisY.Unit = value;
                AccelAxisY.DisplayValuesWithoutUnitPrefix = value == SiAccelerationBase.Instance;
            }
        }

        public UnitBase MicUnit
        {
            get
            {
                return MicAxisY.Unit;
            }
            set
            {
                // A null unit hides the microphone axis. Any other unit shows it, and when the
                // acceleration axis is also visible PaintAll then draws the colour keys.
                MicAxisY.Visible = value != null;
                MicAxisY.Unit = value;
            }
        }

        /// <summary>
        /// Exposes the same list that PaintAll walks to paint the child controls.
        /// </summary>
        ICollection<SimpleControl> ISimpleContainer.Controls { get { return SimpleControls; } }

        public Color HighContrastTextColor
        {
            get { return highContrastTextColor; }
            set { highContrastTextColor = value; }
        }

        public Color LowContrastTextColor
        {
            get { return lowContrastTextColor; }
            set { lowContrastTextColor = value; }
        }

        public int TextColorContrastThreshold
        {
            get { return textColorContrastThreshold; }
            set { textColorContrastThreshold = value; }
        }

        public int Page
        {
            get { return page; }
            set { page = value; }
        }

        public int PrintHeight
        {
            get { return printHeight; }
            set { printHeight = value; }
        }

        public bool ErrorOccurred
        {
            get { return errorOccurred; }
            set { errorOccurred = value; }
        }

        [DefaultValue(false)]
        public bool DisplaySimpleTitles
        {
            get { return displaySimpleTitles; }
            set { displaySimpleTitles = value; }
        }

        [DefaultValue(false)]
        public bool DisplayMinMax
        {
            get { return displayMinMax; }
            set { displayMinMax = value; }
        }

        public bool ShowStats
        {
            get { return showStats; }
            set { showStats = value; }
        }

        /// <summary>
        /// PaintBars replaces this with the largest size it finds that fits. PaintBar measures
        /// caption text with it.
        /// </summary>
        protected Font DataCaptionFont
        {
            get { return dataCaptionFont; }
            set { dataCaptionFont = value; }
        }

        public string ErrorMessage
        {
            get { return errorMessage; }
            set { errorMessage = value; }
        }

        protected bool LayoutSuspended
        {
            get { return layoutSuspended; }
            set { layoutSuspended = value; }
        }

        public BarGraphView()
        {
            errorTextDrawable = new FontEXDrawable(24);
            errorOverlayBrush = new SolidBrush(Color.FromArgb(127, Color.LightGray));
            minMaxTextBrush = new SolidBrush(Color.Black);
            minMaxFont = new Font(new FontFamily("Arial"), 12F, FontStyle.Bold, GraphicsUnit.Pixel);
            // Twelve slots are preallocated. PaintBars grows all four arrays when Data has more
            // items, padding the new variationMin entries with 1.
            counterOverSnapshot = new int[12];
            variationMax = new double[12];
            counterValueSnapshot = new int[12];
            // Starting at 1 means the first Variation.Low below 1 becomes the running minimum.
            variationMin = new double[] { 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1 };
            statsFont = SystemFonts.DefaultFont;
            autoScale = true;
            borderStyle = BorderStyle.FixedSingle;
            barRectangles = new Dictionary<BarGraphData<T>, Rectangle>();
            dataLabels = Array.Empty<SimpleLabelEx<T>>();
            dataCaptionFont = SystemFonts.DefaultFont;
            ShowStats = false;
            // Opaque together with AllPaintingInWmPaint stops the system from erasing the
            // background, so PaintBackground fills it on every paint. DoubleBuffer draws through
            // an off-screen buffer.
            SetStyle(ControlStyles.UserPaint | ControlStyles.Opaque | ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer, true);
            simpleControls = new List<SimpleControl>();
            titleLabel = new SimpleLabel(this)
            {
                Name = Properties.Resources.Caption_BarGraphView_Title,
                Font = new Font(Font.FontFamily, 10),
                TextAlign = ContentAlignment.MiddleCenter,
                AutoSize = true
            };
            // The legend label reuses the title's caption resource as its Name, and it does not
            // size itself automatically.
            counterLegendLabel = new SimpleLabel(this)
            {
                Name = Properties.Resources.Caption_BarGraphView_Title,
                Font = new Font(Font.FontFamily, 10),
                TextAlign = ContentAlignment.MiddleCenter,
                AutoSize = false
            };

            labelX = new SimpleLabel(this)
            {
                Name = Properties.Resources.Caption_BarGraphView_XLabel,
                Font = new Font(Font.FontFamily, 8),
                TextAlign = ContentAlignment.MiddleCenter,
                AutoSize = true
            };
            labelY = new SimpleLabel(this)
            {
                Name = Properties.Resources.Caption_BarGraphView_YLabel,
                Font = new Font(Font.FontFamily, 8),
                TextAlign = ContentAlignment.MiddleCenter,
                AutoSize = true
            };
            // The acceleration axis is visible from the start, with its tick labels aligned to the
            // right, next to the plot.
            AccelAxisY = new Axis(this)
            {
                Name = Properties.Resources.Caption_BarGraphView_AccelYAxis,
                Font = new Font(Font.FontFamily, 8),
                Orientation = Axis.AxisOrientation.RightPointing,
                TextAlign = ContentAlignment.MiddleRight
            };
            // Both axes route tick changes to Axis_ValuesChanged, which refills the grid's
            // horizontal lines.
            AccelAxisY.ValuesChanged += Axis_ValuesChanged;
            AccelAxisY.Unit = StaticUnits.Unit;
            // The microphone axis starts hidden, so only the acceleration axis takes width until
            // MicUnit is set.
            MicAxisY = new Axis(this)
            {
                Name = Properties.Resources.Caption_BarGraphView_MicYAxis,
                Font = new Font(Font.FontFamily, 8),
                Orientation = Axis.AxisOrientation.RightPointing,
                TextAlign = ContentAlignment.MiddleRight,
                Unit = StaticUnits.Unit,
                Visible = false
            };
            MicAxisY.ValuesChanged += Axis_ValuesChanged;
            MinimumAxisWidth = 0;
            grid = new Grid { Color = Color.LightGray };
            forePen = new Pen(ForeColor);
            backBrush = new SolidBrush(BackColor);
            // Only the acceleration range is watched. Any change to it turns auto-scaling off and
            // repaints.
            AccelAxisY.Range.Changed += AccelAxisY_RangeChanged;
            Padding = DefaultPadding();
            Data = new ListOfChangeables<BarGraphData<T>>();
            // Data starts empty. Each later change rebuilds the labels through OnDataChanged.
            Data.Changed += OnDataChanged;
            // ErrorMessage receives its default text here, but it stays invisible until
            // ErrorOccurred is set.
            SetCannotProcessDataMessage();
            HighContrastTextColor = Color.White;
            LowContrastTextColor = Color.Black;
            TextColorContrastThreshold = 130;
        }

        private static Padding DefaultPadding()
        {
            return new Padding(5);
        }

        private void Axis_ValuesChanged(object sender, EventArgs e)
        {
            // Without a grid the event is ignored. Otherwise the horizontal lines are replaced by
            // the ticks of the axis that raised the event, so when both axes change, the last one
            // wins. A sender that is not an Axis falls back to the acceleration axis.
            if (grid != null)
            {
                grid.Horizontal.Clear();
                grid.Horizontal.AddRange((sender as Axis ?? AccelAxisY).Values);
            }
        }

        /// <summary>
        /// Stacks the title at the top, the X label at the bottom and the band of data labels just
        /// above it, with the plot filling the space between. Across the width it places the Y
        /// label, the acceleration axis, the microphone axis and then the plot, out to the right
        /// edge.
        /// </summary>
        private void LayoutElements()
        {
            // If setting a child's position or size calls back through ISimpleContainer.Invalidate
            // or InvalidateLayout, OnInvalidated re-enters this method. The flag makes that nested
            // call return at once.
            if (LayoutSuspended)
            {
                return;
            }
            LayoutSuspended = true;
            try
            {
                // Fields set by the constructor can still be null if layout runs during
                // construction. The return sits inside the try, so the finally still clears the
                // flag.
                if (titleLabel == null || labelX == null || labelY == null || AccelAxisY == null || MicAxisY == null)
                {
                    return;
                }
                // Example: a 300-pixel-high client with Padding 5 gives Y 5, height 290 and bottom
                // 295. With DisplaySimpleTitles the height is not reduced, so Y 5, height 300 and
                // bottom 305.
                int padSize = DisplaySimpleTitles ? 0 : Padding.Vertical;
                Rectangle clientArea = new Rectangle(ClientRectangle.X + Padding.Left, ClientRectangle.Y + Padding.Top, ClientRectangle.Width - Padding.Horizontal, ClientRectangle.Height - padSize);
                // A hidden title or X label keeps its position but takes zero height, so the plot
                // grows into that space.
                Rectangle titleBounds = titleLabel.Visible ? new Rectangle(clientArea.X, clientArea.Y, clientArea.Width, titleLabel.PreferredHeight) : new Rectangle(clientArea.X, clientArea.Y, clientArea.Width, 0);
                Rectangle labelXBounds = labelX.Visible ? new Rectangle(clientArea.X, clientArea.Bottom - labelX.PreferredHeight, clientArea.Width, labelX.PreferredHeight) : new Rectangle(clientArea.X, clientArea.Bottom, clientArea.Width, 0);
                int lxHeight;
                // The band height comes from the first label's preferred height, or from the
                // control's Font when there are no labels yet.
                if (DataLabels.Length != 0 && DataLabels[0] != null)
                {
                    lxHeight = DataLabels[0].PreferredHeight;
                }
                else
                {
                    lxHeight = Font.Height;
                }
                // Example: with the area from Y 5 to 295, a title 20 high, an X label 15 high and
                // a band 16 high, the X label spans 280–295, the band 264–280 and the plot 25–264,
                // which is 239 pixels.
                Rectangle dataBounds = new Rectangle(clientArea.X, labelXBounds.Top - lxHeight, clientArea.Width, lxHeight);
                plotArea = new Rectangle(clientArea.X, titleBounds.Bottom, clientArea.Width, dataBounds.Top - titleBounds.Bottom);
                // The Y label column starts at the client area's left edge and spans the plot's
                // height. When hidden it has zero width.
                Rectangle labelYBounds = labelY.Visible ? new Rectangle(clientArea.Left, plotArea.Top, labelY.PreferredWidth, plotArea.Height) : new Rectangle(clientArea.Left, plotArea.Top, 0, plotArea.Height);
                Rectangle accelAxisBounds;
                if (AccelAxisY.Visible)
                {
                    // A visible axis gets its preferred width for the plot height, but never less
                    // than MinimumAxisWidth.
                    accelAxisBounds = new Rectangle(labelYBounds.Right, plotArea.Top, Math.Max(MinimumAxisWidth, AccelAxisY.GetPreferredSize(new Size(0, plotArea.Height)).Width), plotArea.Height);
                }
                else
                {
                    accelAxisBounds = new Rectangle(labelYBounds.Right, plotArea.Top, 0, plotArea.Height);
                }
                AccelAxisY.Location = accelAxisBounds.Location;
                AccelAxisY.Size = accelAxisBounds.Size;
                Rectangle micAxisBounds;
                if (MicAxisY.Visible)
                {
                    // The microphone axis sits immediately right of the acceleration axis, so a
                    // hidden acceleration axis lets it start at the Y label's edge.
                    micAxisBounds = new Rectangle(accelAxisBounds.Right, plotArea.Top, Math.Max(MinimumAxisWidth, MicAxisY.GetPreferredSize(new Size(0, plotArea.Height)).Width), plotArea.Height);
                }
                else
                {
                    micAxisBounds = new Rectangle(accelAxisBounds.Right, plotArea.Top, 0, plotArea.Height);
                }
                MicAxisY.Location = micAxisBounds.Location;
                MicAxisY.Size = micAxisBounds.Size;
                // Example: a Y label 12 wide at X 5 and an acceleration axis 40 wide give the axis
                // 17–57. With the microphone axis hidden it adds zero, so the plot, the X label
                // and the band all start at 57.
                labelXBounds.X = dataBounds.X = (plotArea.X = accelAxisBounds.Right + micAxisBounds.Width);
                // The width runs from the plot's absolute Left to the client area's right edge.
                labelXBounds.Width = (dataBounds.Width = (plotArea.Width = clientArea.Right - plotArea.Left));
                titleLabel.Location = titleBounds.Location;
                titleLabel.Size = titleBounds.Size;
                labelX.Location = labelXBounds.Location;
                labelX.Size = labelXBounds.Size;
                if (DataLabels.Length != 0)
                {
                    // Each label gets an equal cell of the band width and takes 70% of it,
                    // centred. This is the same share and origin that PaintBars uses for bars over
                    // the same width. Example: a band 600 wide with 4 labels gives cells of 150,
                    // labels 105 wide, and X offsets 22, 172, 322 and 472.
                    float avgDataLabelsSpacing = dataBounds.Width / DataLabels.Length;
                    int labelWidth = (int)(avgDataLabelsSpacing * 0.7);
                    for (int i = 0; i < DataLabels.Length; i++)
                    {
                        int labelPosX = dataBounds.Left + (int)(i * avgDataLabelsSpacing + (avgDataLabelsSpacing - labelWidth) / 2);
                        int labelPosY = dataBounds.Y;
                        DataLabels[i].Location = new Point(labelPosX, labelPosY);
                        DataLabels[i].Size = new Size(labelWidth, dataBounds.Height);
                        DataLabels[i].TextAlign = ContentAlignment.TopCenter;
                        DataLabels[i].Padding = Padding.Empty;
                    }
                    // The legend sits 26 pixels above the control's bottom, as wide as the title
                    // and 2 pixels taller.
                    counterLegendLabel.Location = new Point(titleBounds.Location.X, Height - 26);
                    counterLegendLabel.Size = new Size(titleBounds.Size.Width, titleBounds.Size.Height + 2);
                    counterLegendLabel.Padding = DisplaySimpleTitles ? Padding.Empty : DefaultPadding();
                }
            }
            finally
            {
                LayoutSuspended = false;
            }
        }

        protected override CreateParams CreateParams
        {
            get
            {
                CreateParams result = base.CreateParams;
                // FixedSingle adds a flag to Style and Fixed3D adds one to ExStyle. Any other
                // style leaves the base parameters unchanged.
                switch (borderStyle)
                {
                    case BorderStyle.FixedSingle:
                        result.Style |= 8388608;
                        break;
                    case BorderStyle.Fixed3D:
                        result.ExStyle |= 131072;
                        break;
                }
                return result;
            }
        }
        /// <summary>
        /// Simple controls are placed in this control's own client coordinates, so no translation
        /// is needed.
        /// </summary>
        Point ISimpleContainer.PointToRoot(Point p)
        {
            return p;
        }

        void ISimpleContainer.InvalidateLayout()
        {
            // Invalidate reaches OnInvalidated, which reruns LayoutElements, so layout requests
            // and repaint requests share one path.
            Invalidate();
        }

        void ISimpleContainer.InvalidateLayout(SimpleControl changedControl)
        {
            Invalidate();
        }

        void ISimpleContainer.Invalidate()
        {
            Invalidate();
        }

        void ISimpleContainer.Invalidate(Rectangle rectangle)
        {
            Invalidate(rectangle);
        }

        Graphics ISimpleContainer.CreateGraphics()
        {
            return CreateGraphics();
        }

        /// <summary>
        /// Parent must be non-null, because its layout is suspended while the control is
        /// temporarily resized. Setting Font raises OnFontChanged, which gives the data labels the
        /// Arial font as well. The final Font restore gives them back the original.
        /// </summary>
        public void Print(Graphics g, Rectangle area)
        {
            Font oldFont = Font;
            Font = new Font("Arial", Font.Size);

            Font oldTitleFont = titleLabel.Font;
            titleLabel.Font = new Font("Arial", titleLabel.Font.Size);

            Font oldLabelXFont = labelX.Font;
            labelX.Font = new Font("Arial", labelX.Font.Size);

            Font oldLabelYFont = labelY.Font;
            labelY.Font = new Font("Arial", labelY.Font.Size);

            GraphicsState gs = g.Save();
            // The translation makes PaintAll's origin land on the corner of area.
            g.TranslateTransform(area.X, area.Y);
            Parent.SuspendLayout();
            Size oldSize = Size;
            // Resizing raises OnResize, which lays the control out for the print size. Restoring
            // the size below lays it out again for the screen.
            Size = area.Size;
            if (borderStyle == BorderStyle.FixedSingle)
            {
                // The window border set through CreateParams is not part of painting onto g, so a
                // FixedSingle border is drawn as a rectangle here. Fixed3D gets no printed border.
                g.DrawRectangle(forePen, new Rectangle(Point.Empty, Size));
            }
            PaintEventArgs pea = new PaintEventArgs(g, new Rectangle(Point.Empty, Size));
            PaintAll(pea);
            Size = oldSize;
            Parent.ResumeLayout();
            g.Restore(gs);

            Font = oldFont;
            titleLabel.Font = oldTitleFont;
            labelX.Font = oldLabelXFont;
            labelY.Font = oldLabelYFont;
        }

        public void SetCannotProcessDataMessage()
        {
            // Sets the default text only. The message stays hidden until ErrorOccurred is true.
            ErrorMessage = Properties.Resources.Message_CannotProcessData;
        }

        protected void AutoScaleYNow()
        {
        }

        protected override void OnTextChanged(EventArgs args)
        {
            // The title label mirrors the control's Text.
            titleLabel.Text = Text;
            base.OnTextChanged(args);
        }

        protected override void OnMouseClick(MouseEventArgs e)
        {
            // Only left clicks are tested. The rectangles come from the last paint, so nothing
            // matches before the first paint, and an item with a NaN value has no rectangle. The
            // loop stops at the first rectangle that contains the point.
            if (e.Button == MouseButtons.Left)
            {
                foreach (KeyValuePair<BarGraphData<T>, Rectangle> kvp in BarRectangles)
                {
                    if (kvp.Value.Contains(e.Location))
                    {
                        OnHelpClickedPoint handler = BarClickedEvent;
                        if (handler != null)
                            handler.Invoke(this, kvp.Key);
                        break;
                    }
                }               
            }

            base.OnMouseClick(e);
        }
        
        protected virtual void OnDataChanged(object sender, EventArgs args)
        {
            try
            {
                // Layout is blocked while the new array still holds null entries. LayoutElements
                // would otherwise set Location on a null label.
                LayoutSuspended = true;
                if (DataLabels != null && DataLabels.Length != 0)
                {
                    foreach (SimpleLabelEx<T> label in DataLabels)
                    {
                        // Old labels are taken out of the child list before the array is replaced.
                        // Each new label is given this control when it is constructed.
                        SimpleControls.Remove(label);
                    }
                }
                DataLabels = new SimpleLabelEx<T>[Data.Count];
                int i = 0;
                while (i < DataLabels.Length)
                {
                    // DisplaySimpleTitles and ShowStats are read only here, so changing them shows
                    // up at the next Data change.
                    string caption = DisplaySimpleTitles ? Data[i].SmallCaption : Data[i].Caption;
                    // Example: a caption "Gear", a CounterValue of 3 and a CounterOver of 10 give
                    // "Gear" and "3/10" on two lines.
                    string text = ShowStats ? caption + Environment.NewLine + string.Format("{0}/{1}", Data[i].CounterValue, Data[i].CounterOver) : caption;
                    DataLabels[i] = new SimpleLabelEx<T>(this, text, Font)
                    {
                        Tag = Data[i].Tag,
                        TextAlign = ContentAlignment.TopCenter,
                        Padding = DisplaySimpleTitles ? Padding.Empty : DefaultPadding()
                    };
                    i++;
                }
            }
            finally
            {
                LayoutSuspended = false;
            }
            // Invalidate runs after the flag is cleared, so LayoutElements places the new labels
            // before the repaint.
            Invalidate();
        }

        protected override void OnInvalidated(InvalidateEventArgs e)
        {
            // Every invalidation lays the control out again before painting, so positions always
            // follow the current size and label set.
            LayoutElements();
            base.OnInvalidated(e);
        }

        protected override void OnBackColorChanged(EventArgs args)
        {
            // A new brush is built so that PaintBackground uses the new colour at the next paint.
            backBrush = new SolidBrush(BackColor);
            Invalidate();
            base.OnBackColorChanged(args);
        }

        protected override void OnForeColorChanged(EventArgs args)
        {
            // The border pen is rebuilt for the plot's left and bottom edges and for the printed
            // frame. PaintBar and the other bar painters read ForeColor directly.
            forePen = new Pen(ForeColor);
            Invalidate();
            base.OnForeColorChanged(args);
        }

        protected override void OnFontChanged(EventArgs e)
        {
            // Keeps each data label on the control's font. Print relies on this when it swaps
            // fonts.
            foreach (SimpleLabelEx<T> label in DataLabels)
            {
                label.Font = Font;
            }
            base.OnFontChanged(e);
        }

        protected override void OnResize(EventArgs args)
        {
            // Refresh repaints at once rather than waiting for the next paint message.
            LayoutElements();
            Refresh();
            base.OnResize(args);
        }

        protected override void OnLayout(LayoutEventArgs args)
        {
            LayoutElements();
        }

        protected override void OnPaint(PaintEventArgs args)
        {
            // PaintAll ends with base.OnPaint, so the Paint event is raised once.
            PaintAll(args);
        }

        protected virtual void PaintBars(PaintEventArgs args, Rectangle area)
        {
            // Rectangles are cleared first, so an empty Data leaves nothing clickable.
            BarRectangles.Clear();
            if (Data.Count == 0)
            {
                return;
            }
            // The four per-item arrays grow together whenever Data outnumbers them. They never
            // shrink.
            if (variationMax.Length < Data.Count)
            {
                Array.Resize(ref counterOverSnapshot, Data.Count);
                Array.Resize(ref counterValueSnapshot, Data.Count);
                Array.Resize(ref variationMax, Data.Count);
                variationMin = variationMin.Concat(Enumerable.Repeat(1d, Data.Count - variationMin.Length)).ToArray();
            }

            // Example: an area 600 wide with 4 items gives cells of 150, bars 105 wide and side
            // markers 10 wide.
            float cellSize = (float)area.Width / Data.Count;
            int barSize = (int)(cellSize * 0.7);
            int barWidth = (int)(barSize * 0.1);
            bool displayDataCaption = valuesVisible;

            if (valuesVisible)
            {
                displayDataCaption = false;
                // Tries sizes from 20 downward and keeps the first one at which the widest value
                // text is narrower than 70% of a bar. Without ShrinkTextToFit the search stops at
                // 10; with it, the search goes down to 1.
                int fontSizeMin = ShrinkTextToFit == true ? 0 : 9;
                for (int dataCaptionFontsize = 20; dataCaptionFontsize > fontSizeMin; dataCaptionFontsize--)
                {
                    var dataCaptionFont = new Font(Font.FontFamily, dataCaptionFontsize);
                    if (MeasureBarTextMax(args.Graphics, dataCaptionFont).Width < barSize * 0.7)
                    {
                        DataCaptionFont = dataCaptionFont;
                        displayDataCaption = true;
                        break;
                    }
                }
                
                // The stats font search also reports success through displayDataCaption, so
                // captions can be shown even when no caption size fitted.
                for (int counterFontSize = 20; counterFontSize > 9; counterFontSize--)
                {
                    Font counterFont = new Font(Font.FontFamily, counterFontSize);
                    if (MeasureBarTextMax(args.Graphics, counterFont).Width < barSize * 0.4)
                    {
                        statsFont = counterFont;
                        displayDataCaption = true;
                        break;
                    }
                }

            }

            // This check is made only when ValuesVisible is set. Captions are turned on
            // whenever the current DataCaptionFont already fits the bar less 2 pixels.
            if (valuesVisible && MeasureBarTextMax(args.Graphics, DataCaptionFont).Width < barSize - 2)
                displayDataCaption = true;

            for (int i = 0; i < Data.Count; i++)
            {
                // NaN values produce no bar, no rectangle and no markers.
                if (!double.IsNaN(Data[i].Value))
                {
                    int posx = area.Left + (int)(i * cellSize + (cellSize - barSize) / 2F);
                    // Items with IsMic set are scaled on the microphone axis, and all others on
                    // the acceleration axis.
                    Axis currentAxis = Data[i].IsMic == true ? MicAxisY : AccelAxisY;
                    // Maps the value linearly onto the area. Example: bottom 300, height 200,
                    // range 0–2 and value 0.5 give 300 − 0.5·200/2 = 250, so the bar is 50 high.
                    int posy = (int)Math.Round(area.Bottom - (Data[i].Value - currentAxis.Range.Low) * area.Height / currentAxis.Range.Length);
                    // A ValueWidth of 1 or more draws one full-width bar. A smaller width splits
                    // the bar into the main part and a second part in Color2.
                    if (Data[i].ValueWidth >= 1 && !double.IsNaN(Data[i].Value))
                    {
                        Rectangle barRectangle = new Rectangle(posx, posy, barSize, area.Bottom - posy);
                        BarRectangles.Add(Data[i], barRectangle);
                        PaintBar(args, Data[i].Value, Data[i].Color, barRectangle, displayDataCaption, Data[i].CounterValue, Data[i].CounterOver, false, DataCaptionFont, Data[i].IsMic == true);
                    }
                    else
                    {
                        // Example: barSize 105 and ValueWidth 0.4 give a main part 42 wide. The
                        // second part fills the remaining 63.
                        int barOffset = posx + (int)Math.Round(barSize * Data[i].ValueWidth);
                        Rectangle barRectangle = new Rectangle(posx, posy, barOffset - posx, area.Bottom - posy);
                        BarRectangles.Add(Data[i], barRectangle);
                        PaintBar(args, Data[i].Value, Data[i].Color, barRectangle, displayDataCaption, Data[i].CounterValue, Data[i].CounterOver, true, DataCaptionFont, Data[i].IsMic == true);
                        // A change in CounterValue records both counters. The second part then
                        // starts at full height, because value2 is 1 when CounterOver equals the
                        // snapshot.
                        if (counterValueSnapshot[i] != Data[i].CounterValue)
                        {
                            counterValueSnapshot[i] = Data[i].CounterValue;
                            counterOverSnapshot[i] = Data[i].CounterOver;
                        }
                        double value2 = 0;
                        // A CounterValue below 1 clears the snapshot, which keeps value2 at 0.
                        if (Data[i].CounterValue < 1)
                        {
                            counterValueSnapshot[i] = 0;
                            counterOverSnapshot[i] = 0;
                        }
                        // value2 falls linearly over the next 250 counts of CounterOver. Example:
                        // a snapshot of 1000 and a CounterOver of 1100 give (1000 + 250 −
                        // 1100)/250 = 0.6. At 1250 the condition fails and value2 is 0.
                        if (counterOverSnapshot[i] + 250 > Data[i].CounterOver && counterOverSnapshot[i] > 0)
                        {
                            value2 = (counterOverSnapshot[i] + 250d - Data[i].CounterOver) / (250);
                        }
                        // value2 is scaled on the same axis as the item's main bar.
                        int posy2 = (int)Math.Round(area.Bottom - (value2 - currentAxis.Range.Low) * area.Height / currentAxis.Range.Length);

                        Paint2Bars(args, Data[i].Color2, new Rectangle(barOffset, posy2, barSize - barOffset + posx, area.Bottom - posy2), displayDataCaption, statsFont, "");
                    }

                    // The variation and snapshot arrays are grown above to hold one entry per
                    // item.
                    if (Data[i].CounterOver < 10)
                    {
                        // Clears the running extremes of every item, not only item i.
                        Array.Clear(variationMax, 0, variationMax.Length);
                        variationMin = Enumerable.Repeat(1d, variationMax.Length).ToArray();
                    }

                    if (Data[i].Variation != null)
                    {
                        // Extremes only widen between resets, so the band shows the largest spread
                        // seen so far.
                        if (Data[i].Variation.High > variationMax[i])
                            variationMax[i] = Data[i].Variation.High;
                        if (Data[i].Variation.Low < variationMin[i])
                            variationMin[i] = Data[i].Variation.Low;

                        // The band runs from the running maximum down to the running minimum,
                        // drawn barWidth wide at the bar's left edge.
                        int posy2 = (int)Math.Round(area.Bottom - (variationMax[i] - currentAxis.Range.Low) * area.Height / currentAxis.Range.Length);
                        int posy3 = (int)Math.Round(area.Bottom - (variationMin[i] - currentAxis.Range.Low) * area.Height / currentAxis.Range.Length);
                        PaintVariationbar(args, Data[i], new Rectangle(posx, posy2, barWidth, posy3 - posy2 - 1));
                    }
                    else
                    {
                        Array.Clear(variationMax, 0, variationMax.Length);
                        variationMin = Enumerable.Repeat(1d, variationMax.Length).ToArray();
                    }

                    if (DisplayMinMax && Data[i].MinMaxRange != null)
                    {
                        double minValue = Data[i].MinMaxRange.Low;
                        double maxValue = Data[i].MinMaxRange.High;
                        int posy2 = (int)Math.Round(area.Bottom - (maxValue - currentAxis.Range.Low) * area.Height / currentAxis.Range.Length);
                        int posy3 = (int)Math.Round(area.Bottom - (minValue - currentAxis.Range.Low) * area.Height / currentAxis.Range.Length);
                        // The min-max marker is drawn barWidth wide at the bar's right edge, from
                        // High down to Low of MinMaxRange.
                        Rectangle minMaxRectangle = new Rectangle(posx + barSize - barWidth, posy2, barWidth, posy3 - posy2 - 1);
                        PaintMinMaxBar(args.Graphics, Data[i], minMaxRectangle, Data[i].MinMaxRange, Data[i].ShowMinMaxLegend);
                    }
                }
            }
        }

        protected virtual void PaintGrid(PaintEventArgs args, Rectangle area)
        {
            // One line per acceleration tick, drawn in black across the full width of the area.
            foreach (double value in AccelAxisY.Values)
            {
                Pen pen = Pens.Black;
                double length = AccelAxisY.Range.Length;
                // The grid lines are placed from Range.Low on the acceleration axis, so they
                // match the bar positions.
                int posy = (int)(area.Bottom - (value - AccelAxisY.Range.Low) * area.Height / length);
                args.Graphics.DrawLine(pen, area.Left, posy, area.Right, posy);
            }
        }

        protected SizeF MeasureBarTextMax(Graphics g, Font font)
        {
            // Width and height are maximised separately, so they can come from different items. An
            // empty Data returns 0 by 0, which fits any bar.
            SizeF sv = new SizeF(0, 0);

            for (int i = 0; i < Data.Count; i++)
            {
                // Each value is wrapped in its axis unit and formatted the same way PaintBar
                // formats captions.
                SizeF currentSv = g.MeasureString(NumericFormatter.FormatValue((Data[i].IsMic == true ? MicAxisY.Unit : AccelAxisY.Unit).Create((Data[i].Value))), font);
                if (currentSv.Width > sv.Width)
                    sv.Width = currentSv.Width;
                if (currentSv.Height > sv.Height)
                    sv.Height = currentSv.Height;
            }

            return sv;
        }

        protected void PaintBar(PaintEventArgs args, double value, Color color, Rectangle rect, bool paintDataCaption, double counter, double totalCounter, bool drawStats, Font displayFont, bool isMic = false)
        {
            Graphics g = args.Graphics;

            // A new brush and pen are made on every call, filled first and then outlined.
            g.FillRectangle(new SolidBrush(color), rect);
            g.DrawRectangle(new Pen(ForeColor), rect);

            if (paintDataCaption)
            {
                // The caption is the value formatted in the unit of the item's axis.
                string volume = NumericFormatter.FormatValue((isMic == true ? MicAxisY : AccelAxisY).Unit.Create(value));

                SizeF size = g.MeasureString(volume, DataCaptionFont);

                Color color2 = GetContrastColor(color);
                PointF location = new PointF();
                location.X = rect.Left + rect.Width / 2 - size.Width / 2;

                // Text taller than the bar goes just above it in ForeColor, since it lies over the
                // background. A bar taller than the plot, whose value is above the range, gets its
                // caption centred in the plot. Otherwise the caption is centred in the bar in the
                // contrast colour.
                if (size.Height > rect.Height)
                {
                    location.Y = rect.Top - (size.Height + 1);
                    color2 = ForeColor;
                }
                else if (rect.Height > plotArea.Height)
                    location.Y = plotArea.Top + plotArea.Height / 2 - size.Height / 2;
                else
                    location.Y = rect.Top + rect.Height / 2 - size.Height / 2;

                g.DrawString(volume, displayFont, new SolidBrush(color2), location);
            }
        }

        private void PaintAll(PaintEventArgs args)
        {
            // The background is painted first because the control is opaque and is not erased by
            // the system.
            PaintBackground(args);
            foreach (SimpleControl control in SimpleControls)
            {
                control.Paint(args);
            }
            // A layout with no room for the plot skips all chart drawing, including the error
            // message.
            if (plotArea.Width > 0 && plotArea.Height > 0)
            {
                // Nothing is charted unless at least one axis has a range of positive length.
                if (AccelAxisY.Range.Length > 0 || MicAxisY.Range.Length > 0)
                {
                    // Saving the state keeps the plot clip from reaching the error message and
                    // base.OnPaint.
                    GraphicsState state = args.Graphics.Save();
                    try
                    {
                        if (MicAxisY.Visible && AccelAxisY.Visible)
                        {
                            PaintKeys(args);
                        }
                        args.Graphics.SetClip(plotArea);
                        PaintGrid(args, plotArea);
                        PaintBars(args, plotArea);
                        PaintPlotBorder(args);
                    }
                    finally
                    {
                        args.Graphics.Restore(state);
                    }
                    // The error message is drawn after the graphics state is restored, so the plot
                    // clip no longer applies.
                    PaintErrorMessage(args.Graphics, plotArea);
                }
            }
            // base.OnPaint is called here only, so OnPaint and printing raise the Paint event once.
            base.OnPaint(args);
        }

        /// <summary>
        /// Draws a key above each Y axis when both are shown: one dot in each bar's colour, stepping
        /// right, above the microphone axis for microphone bars and above the accelerometer axis
        /// for the others.
        /// </summary>
        protected virtual void PaintKeys(PaintEventArgs args)
        {
            const int keySize = 10;
            int accelKeyOffset = 0;
            int micKeyOffset = 0;
            foreach (BarGraphData<T> data in Data)
            {
                Axis axis = data.IsMic ? MicAxisY : AccelAxisY;
                int offset = data.IsMic ? micKeyOffset : accelKeyOffset;
                using (var brush = new SolidBrush(data.Color))
                {
                    // The dot sits keySize pixels above the axis top. Example: the third
                    // acceleration item starts 20 pixels right of that axis's left edge.
                    args.Graphics.FillEllipse(brush, new Rectangle(axis.Location.X + offset, axis.Location.Y - keySize, keySize, keySize));
                }
                if (data.IsMic)
                {
                    micKeyOffset += keySize;
                }
                else
                {
                    accelKeyOffset += keySize;
                }
            }
        }

        private void PaintBackground(PaintEventArgs args)
        {
            // Covers the whole control, not only the clip rectangle.
            args.Graphics.FillRectangle(backBrush, new Rectangle(0, 0, Width, Height));
        }


        private void PaintPlotBorder(PaintEventArgs args)
        {
            // Right and Bottom lie one pixel past the area, so the far edges are drawn at −1 to
            // stay inside it. The top and right edges are dark gray; the left and bottom edges use
            // the fore pen.
            args.Graphics.DrawLine(Pens.DarkGray, plotArea.Right - 1, plotArea.Top, plotArea.Right - 1, plotArea.Bottom - 1);
            args.Graphics.DrawLine(Pens.DarkGray, plotArea.Left + 1, plotArea.Top, plotArea.Right, plotArea.Top);
            args.Graphics.DrawLine(forePen, plotArea.Left, plotArea.Top, plotArea.Left, plotArea.Bottom);
            args.Graphics.DrawLine(forePen, plotArea.Left, plotArea.Bottom - 1, plotArea.Right, plotArea.Bottom - 1);
        }

        private void PaintErrorMessage(Graphics graphics, Rectangle area)
        {
            // Without ErrorOccurred, neither the text nor the overlay is drawn.
            if (!ErrorOccurred)
            {
                return;
            }
            string text = ErrorMessage;
            // The text is anchored to the bottom-right using area.Width but not area.X, so it is placed
            // relative to the control's left edge. The overlay is painted after the text, so the
            // text is drawn under the translucent wash.
            Point point = new Point((int)(area.Width - errorTextDrawable.StringWidth(graphics, text)) - 1, (int)((float)area.Y + area.Height - errorTextDrawable.StringHeight(graphics, text)) - 1);
            errorTextDrawable.Draw(graphics, point, text);
            graphics.FillRectangle(errorOverlayBrush, area);
        }

        private void PaintMinMaxBar(Graphics graphics, BarGraphData<T> data, Rectangle rectangle, RangeD range, bool showLegend)
        {
            if (data.MinMaxRange == null) return;
            graphics.DrawRectangle(new Pen(ForeColor), rectangle);
            // The fill uses the item's BarColor at alpha 128 over the outline.
            graphics.FillRectangle(new SolidBrush(Color.FromArgb(128, data.BarColor)), rectangle);
            if (!showLegend)
            {
                return;
            }
            // The range ends are printed scaled by 100 and rounded. Example: Low 0.456 prints as
            // 46.
            string minText = ((int)Math.Round(range.Low * 100.0)).ToString();
            string maxText = ((int)Math.Round(range.High * 100.0)).ToString();
            SizeF maxTextSize = graphics.MeasureString(maxText, minMaxFont);
            SizeF minTextSize = graphics.MeasureString(minText, minMaxFont);
            // Both labels sit just right of the marker. The max label is centred on its top edge
            // and the min label on its bottom edge.
            Rectangle maxTextBounds = new Rectangle(rectangle.X + rectangle.Width, (int)(rectangle.Y - minTextSize.Height / 2f), (int)graphics.MeasureString(maxText, minMaxFont).Width, (int)graphics.MeasureString(maxText, minMaxFont).Height);
            Rectangle minTextBounds = new Rectangle(rectangle.X + rectangle.Width, (int)(rectangle.Y + rectangle.Height - maxTextSize.Height / 2f), (int)graphics.MeasureString(minText, minMaxFont).Width, (int)graphics.MeasureString(minText, minMaxFont).Height);
            if (maxTextBounds.IntersectsWith(minTextBounds))
            {
                // On overlap, the min label moves to directly below the max label.
                minTextBounds = new Rectangle(maxTextBounds.X, maxTextBounds.Y + maxTextBounds.Height, minTextBounds.Width, minTextBounds.Height);
            }
            graphics.DrawString(maxText, minMaxFont, minMaxTextBrush, new PointF(maxTextBounds.X, maxTextBounds.Y));
            if (!maxTextBounds.Contains(minTextBounds))
            {
                // The min label is drawn unless its bounds lie wholly inside the max label's
                // bounds.
                graphics.DrawString(minText, minMaxFont, minMaxTextBrush, new PointF(minTextBounds.X, minTextBounds.Y));
            }
        }

        private void PaintVariationbar(PaintEventArgs args, BarGraphData<T> data, Rectangle rectangle)
        {
            Graphics graphics = args.Graphics;
            // Only items with a Variation get a band. The fill is blue at alpha 128.
            if (data.Variation != null)
            {
                graphics.DrawRectangle(new Pen(ForeColor), rectangle);
                graphics.FillRectangle(new SolidBrush(Color.FromArgb(128, Color.Blue)), rectangle);
            }
        }

        private Color GetContrastColor(Color c)
        {
            // Channels are weighted 0.2126, 0.7152 and 0.0722. Example: red (255, 0, 0) scores
            // 54.2, below 130, so it gets the high-contrast colour. Yellow (255, 255, 0) scores
            // 236.6 and gets the low-contrast colour.
            double luminance = 0.2126 * c.R + 0.7152 * c.G + 0.0722 * c.B;
            if (luminance > TextColorContrastThreshold)
            {
                return LowContrastTextColor;
            }
            return HighContrastTextColor;
        }


        private void Paint2Bars(PaintEventArgs args, Color color, Rectangle rect, bool paintDataCaption, Font displayFont, string text = "")
        {
            Graphics graphics = args.Graphics;
            // Fills and outlines like PaintBar. Its caption placement has no plot-centred case,
            // only above the part or centred in it.
            graphics.FillRectangle(new SolidBrush(color), rect);
            graphics.DrawRectangle(new Pen(ForeColor), rect);
            if (!paintDataCaption)
            {
                return;
            }
            SizeF sizeF = graphics.MeasureString(text, displayFont);
            Color textColor = GetContrastColor(color);
            PointF location = default(PointF);
            location.X = (float)rect.Left + rect.Width / 2 - sizeF.Width / 2f;
            if (sizeF.Height > rect.Height)
            {
                location.Y = rect.Top - (sizeF.Height + 1f);
                textColor = ForeColor;
            }
            else
            {
                location.Y = (float)rect.Top + rect.Height / 2 - sizeF.Height / 2f;
            }
            graphics.DrawString(text, displayFont, new SolidBrush(textColor), location);
        }

        private void AccelAxisY_RangeChanged(object sender, EventArgs e)
        {
            // Any acceleration range change, including one made through AccelRangeY, switches
            // auto-scaling off and repaints.
            autoScale = false;
            Invalidate();
        }
    }
}
