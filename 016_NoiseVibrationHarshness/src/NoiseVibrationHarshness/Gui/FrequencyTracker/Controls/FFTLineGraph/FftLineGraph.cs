/*
 * A WinForms control that plots spectra for a list of channels, either as polylines or as bars,
 * against a shared x range. Accelerometer channels and all other channels each get their own y
 * range and label column. The mouse wheel, axis drags and a marquee rectangle change the ranges;
 * each rectangle zoom pushes the previous ranges onto stacks so they can be popped back. Each
 * paint works from cached layout rectangles in _plotAreas, which are recomputed only when the size
 * or label width changes. It also uses per-channel line points, which are rebuilt once they are
 * marked outdated. User markers, real-time harmonic bobbers, bound boxes, reference-waveform
 * channels and an optional, feature-gated frequency mask are drawn over the spectra, and the
 * markers and mask are also saved and loaded.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using QuavoRix;
using MelnoZa.Common;
using MelnoZa.Common.Controls;
using MelnoZa.Common.Loading;
using MelnoZa.Common.Properties;
using MelnoZa.Common.Saving;
using MelnoZa.Common.Security;
using NoiseVibrationHarshness.FrequencyMasks;
using NoiseVibrationHarshness.FrequencyMasks.Exceptions;
using NoiseVibrationHarshness.Vibrations;
using Velbebex.Automotive.DSP;
using Velbebex.Common;
using Velbebex.Common.Controls;
using Velbebex.Devices;
using BrivaVik;
using BrivaVik.Ranges;
using BrivaVik.Signals;
using BrivaVik.Units;

namespace NoiseVibrationHarshness.Gui.FrequencyTracker.Controls.FFTLineGraph
{
    /// <summary>
    /// Implements printing, XML and binary saving, and loading of the marker set and the frequency
    /// mask; all drawing is done by PaintControl.
    /// </summary>
    public class FftLineGraph : Control, IPrintable, ISavable, ILoadable
    {
        #region "Constants and Enumerations"

        /// <summary>
        /// Element name that SaveXml writes and LoadXml reads; the two must agree for markers to
        /// round-trip.
        /// </summary>
        public const string XmlElementFftLineGraphMarkers = "Markers";

        /// <summary>
        /// Key of the embedded file that holds the serialized mask; SaveFrequencyMask writes under
        /// it and LoadFrequencyMask reads it back, so changing it stops saved masks from being
        /// found.
        /// </summary>
        private const string FrequencyMaskFileTag = "Frequency graph frequency mask 1.bin";
        /// <summary>
        /// Reset removes and recreates this many channels at the front of the list; reference
        /// waveforms are appended after them.
        /// </summary>
        private const int HorizintalSpacingCount = 4;
        /// <summary>
        /// Used as the left edge when neither y axis draws labels, and as the gap kept to the right
        /// of the plot in CalculateGraphWindow.
        /// </summary>
        private const int LeftMargin = 50;
        private const int YUnitLabelWidth = 30;

        /// <summary>
        /// CalculateGraphWindow uses this as the top offset of the inner plot area, not as a bottom
        /// gap.
        /// </summary>
        private const int BottomMargin = 25;
        private const int MinSpacing = 10;
        private const int TextSpacing = 12;
        /// <summary>
        /// Diameter of each legend dot drawn above a y-axis column, and the step between
        /// neighbouring dots.
        /// </summary>
        private const int MaxYLabelX = 10;
        /// <summary>
        /// Number of y-axis labels drawn for decibel g units; GetWidthForYRanges picks between this
        /// count, the next one and a default of 10.
        /// </summary>
        private const int GForceDecibelLabelCount = 8;
        private const int SiAccelerationLabelCount = 9;
        /// <summary>
        /// Half of BobberSize, used to centre a harmonic bobber square on its data point.
        /// </summary>
        private const int HalfBobberSize = 4;
        private const int BobberSize = 8;
        /// <summary>
        /// Minimum y span for g-based units when zooming, and the lowest allowed upper bound for a
        /// vertical zoom-out on the microphone axis.
        /// </summary>
        private const double MinGForceBoost = 1e-6;
        /// <summary>
        /// UpdateAxisLabelFont picks the large size at a control width of 800 or more, and the
        /// small size below that.
        /// </summary>
        private const int XAxisLabelFontSizeLarge = 12;
        private const int XAxisLabelFontSizeSmall = 10;


        #endregion

        #region "Fields"

        private readonly Font _markerFont;
        private readonly Font _normalFont;
        private readonly Bitmap _rotateLeft;
        private readonly Bitmap _rotateRight;
        private readonly Font _titleFont;
        /// <summary>
        /// Each rectangle zoom pushes the x range it replaced; UnZoomScreen pops one entry and, in
        /// step, pops each channel's own y-range stack.
        /// </summary>
        private readonly Stack<RangeD> _zoomStack = new Stack<RangeD>();
        /// <summary>
        /// Serialises changes to the first channel's real-time frequency markers with the loop in
        /// DrawFrequencyMarkers that reads them, and also covers the rebuild of reference channels.
        /// </summary>
        private readonly object _freqMarkerLock = new object();
        /// <summary>
        /// Front entries come from CreateChannel (the measured tracks); reference waveforms are
        /// appended at the end. Order matters, because several methods use the first channel or the
        /// first channel with units.
        /// </summary>
        private readonly List<FftLineGraphChannel> _channels = new List<FftLineGraphChannel>();
        /// <summary>
        /// Maps each reference-waveform channel to the request that produced its data, so it can be
        /// reconverted when units change. Being a key here also makes a channel count as not
        /// measured.
        /// </summary>
        private readonly Dictionary<FftLineGraphChannel, SignalScaleRequest> _executeWaveforms = new Dictionary<FftLineGraphChannel, SignalScaleRequest>();
        /// <summary>
        /// Each box's Rect is recalculated while drawing and then used for click hit-testing in
        /// GetVibrationAt.
        /// </summary>
        private readonly List<MarkerBoundBox> _boundbox = new List<MarkerBoundBox>();

        private readonly Brush _dragBrush = new SolidBrush(Color.FromArgb(100, Color.CornflowerBlue));
        private readonly Brush _regularBrush = new SolidBrush(Color.White);
        private readonly Pen _regularPen = new Pen(Color.Black);
        /// <summary>
        /// Bobber rectangles from the latest paint, keyed by vibration; cleared at the start of
        /// every paint and used for hover and click hit-testing.
        /// </summary>
        private readonly Dictionary<Vibration, Rectangle> _harmonicPoints = new Dictionary<Vibration, Rectangle>();
        private readonly VibrationCustomToolTip _tipHelp = new VibrationCustomToolTip();
        private readonly Font _xAxisLabelFontLarge = new Font(new FontFamily("Arial"), XAxisLabelFontSizeLarge, FontStyle.Bold, GraphicsUnit.Pixel);
        /// <summary>
        /// Exposed through UpdateAllowed; set false during drags and wheel zooms and set back to
        /// true when they end.
        /// </summary>
        private volatile bool _allowUpdate = true;
        private BorderStyle _borderStyle = BorderStyle.FixedSingle;
        /// <summary>
        /// Range assigned to every accelerometer channel's RangeY by SetVerticalDisplay; all those
        /// channels share this one instance.
        /// </summary>
        private RangeD _currentAccelerometerDisplayRange = new RangeD(0, 0.5);
        /// <summary>
        /// Selects which of the two display ranges SetVerticalDisplay and VerticalZoom act on.
        /// Mouse-down sets it from the axis column that was hit.
        /// </summary>
        private bool _currentAxisMic;
        /// <summary>
        /// Range shared by all channels that are not accelerometer channels, assigned the same way
        /// as the accelerometer range.
        /// </summary>
        private RangeD _currentMicDisplayRange = new RangeD(0, 0.5);
        private Font _font = new Font(new FontFamily("Arial"), XAxisLabelFontSizeLarge, FontStyle.Bold, GraphicsUnit.Pixel);
        /// <summary>
        /// Starts at -1 so the first FormatPageSizing call always computes the plot height.
        /// </summary>
        private int _lastUpdatedHeight = -1;
        /// <summary>
        /// Starts at -1 so the first CalculateGraphWindow call always computes the plot width.
        /// </summary>
        private int _lastUpdatedWidth = -1;
        private int _lastUpdatedLeft;
        /// <summary>
        /// Combined width of the y-axis label columns, rebuilt on each paint; the plot area starts
        /// at this x position.
        /// </summary>
        private int _left;
        private OpenFileDialog _openFileDialog;
        private int _pageIndex;
        /// <summary>
        /// Bounds of the zoom-out icon; a click here calls UnZoomScreen.
        /// </summary>
        private Rectangle _rotateLeftIconBounds;
        /// <summary>
        /// Bounds of the zoom-in icon; a click here toggles marquee-zoom mode.
        /// </summary>
        private Rectangle _rotateRightIconBounds;
        /// <summary>
        /// Hit area of the accelerometer label column; pressing here starts a vertical drag zoom of
        /// that axis.
        /// </summary>
        private Rectangle _accelerometerAxisBounds;
        /// <summary>
        /// Hit area of the other label column; pressing here starts a vertical drag zoom of the
        /// microphone range.
        /// </summary>
        private Rectangle _micAxisBounds;
        /// <summary>
        /// Strip along the bottom; pressing here starts a horizontal drag zoom of the x range.
        /// </summary>
        private Rectangle _xAxisDragBounds;
        private Rectangle _backgroundRectangle;
        /// <summary>
        /// True while marquee-zoom mode is on: a left drag then draws a zoom rectangle instead of
        /// moving markers.
        /// </summary>
        private bool _zoomButtonClick;
        /// <summary>
        /// Set after a rectangle zoom so PaintControl does not reset RangeX from HorizontalRange.
        /// </summary>
        private bool _zoomIn;
        /// <summary>
        /// Corner set on mouse down, size updated on mouse move; width and height go negative when
        /// dragging up or left. It is always passed through
        /// SharedDrawFunctions.TransformZoomRectangle before drawing or zooming, and is zeroed once
        /// the zoom ends.
        /// </summary>
        private Rectangle _zoomRectangle;
        /// <summary>
        /// Struct field, changed in place by CalculateGraphWindow and FormatPageSizing; copying it
        /// into a local would not update the layout.
        /// </summary>
        private PlotAreas _plotAreas;
        private Point _verticalDragPoint;
        private Point _horizontalDragPoint;
        private bool _rotateLeftRight;
        private bool hideAllOtherMarkers;
        private string m_XLabel;
        private string m_YLabel;
        private bool m_bActiveBoundBoxes;
        /// <summary>
        /// Backs AllowVirtualChannels; CreateReference does nothing while it is false.
        /// </summary>
        private bool m_bAllowExecuteGraph;
        private bool m_bAllowZoom;
        private bool m_bDrawLine;
        /// <summary>
        /// Set when LoadXml has read markers, so a following LoadObject keeps them instead of the
        /// ones it reads from the binary stream.
        /// </summary>
        private bool m_bLoading;
        private string m_sTitle;
        /// <summary>
        /// Replaced as a whole by ClearUserMarkers, LoadXml and LoadObject, so any settings made on
        /// the old instance are lost.
        /// </summary>
        private UserDefinedMarkers m_UserMarkers;
        private UnitBase m_XAxisDisplayUnit;
        private int m_iPrintHeight;
        /// <summary>
        /// Current x range in display units. RangeD is a reference type, and ZoomOnMouseWheel
        /// changes High on this instance in place.
        /// </summary>
        private RangeD m_rRangeX;
        /// <summary>
        /// Drop-down whose item 0 is Add and item 1 is Remove all. A separator and one toggle
        /// button per reference waveform follow, and the code addresses item 1 by position.
        /// </summary>
        private ToolStripMenuItem referenceWaveformsMenu;

        /// <summary>
        /// The currently displayed frequency mask (can be null if none is set).
        /// </summary>
        private FrequencyMask _frequencyMask;
        private ToolStripMenuItem frequencyMaskMenuItem;
        private ToolStripMenuItem frequencyMaskImportMenuItem;
        private ToolStripMenuItem frequencyMaskRemoveMenuItem;
        private ToolStripMenuItem frequencyMaskShowMenuItem;
        private ToolStripSeparator frequencyMaskSeparator;
        /// <summary>
        /// Marker grabbed on left mouse down, moved while dragging, and cleared when the button is
        /// released.
        /// </summary>
        private Marker _clickedMarker;
        /// <summary>
        /// Number of x-axis tick labels generated by GetXLabelPoints.
        /// </summary>
        private int _tableSize;

        #endregion

        #region "Constructors and Destructors"

        /// <summary>
        /// zoomInAndOutVisible decides whether the two icon bitmaps exist. When they are null,
        /// PaintControl never positions the icons, so their bounds stay empty and cannot be
        /// clicked.
        /// </summary>
        public FftLineGraph(bool zoomInAndOutVisible = true)
        {
            // The control paints everything itself, double-buffered and opaque; this is why
            // PaintControl fills the whole background before drawing.
            SetStyle(
                     ControlStyles.UserPaint | ControlStyles.Opaque | ControlStyles.AllPaintingInWmPaint |
                     ControlStyles.DoubleBuffer, true);
            _backgroundRectangle = new Rectangle(0, 0, Width, Height);
            _titleFont = new Font(new FontFamily("Arial"), 12, FontStyle.Bold, GraphicsUnit.Pixel);
            _normalFont = new Font(new FontFamily("Arial"), 12, FontStyle.Regular, GraphicsUnit.Pixel);
            _markerFont = new Font(new FontFamily("Arial"), 12, FontStyle.Bold, GraphicsUnit.Pixel);
            // InitializeComponent already computes the page sizing and graph window for the
            // current size. The FormatPageSizing and CalculateGraphWindow calls that follow find
            // matching cached sizes and return without doing work.
            InitializeComponent();
            // Must come before HarmonicMarkerCount can be set, because that setter dereferences
            // the harmonic marker created here.
            ClearUserMarkers();
            SetHorizontalSpacing(10);
            FormatPageSizing();
            FormatPageSizing();
            CalculateGraphWindow();
            // Replaces _font, which the field initialiser created, with one sized for the current
            // width.
            UpdateAxisLabelFont();
            if (zoomInAndOutVisible == true)
            {
                _rotateRight = new Bitmap(Resources.Zoom_In_16x16);
                _rotateLeft = new Bitmap(Resources.Zoom_Out_16x16);
            }
            // The handler hides the help tooltip only when the cursor really is outside the client
            // area.
            MouseLeave += FftLineGraphMouseLeave;
            // The dialog is created once here, reused by every import and disposed in Dispose.
            InitalizeFrequencyMaskFileDialog();
        }

        #endregion

        #region "Properties"

        /// <summary>
        /// Writes into the current marker set only; ClearUserMarkers resets the count to 5, and
        /// LoadXml or LoadObject can replace the set.
        /// </summary>
        public int HarmonicMarkerCount
        {
            set { m_UserMarkers.HarmonicMarker.DisplayHarmonics = value; }
        }

        public bool DrawColoredFillRectangle
        {
            set { }
        }

        public bool AllowZooming
        {
            set { m_bAllowZoom = value; }
        }

        /// <summary>
        /// Drawn by DrawAxisTitles, right-aligned below the plot.
        /// </summary>
        public string XAxisTitle
        {
            set { m_XLabel = value; }
        }

        public string YAxisTitle
        {
            set { m_YLabel = value; }
        }

        /// <summary>
        /// Drawn centred at the top by DrawTitle.
        /// </summary>
        public string Title
        {
            set { m_sTitle = value; }
        }

        /// <summary>
        /// Includes reference-waveform channels as well as measured ones.
        /// </summary>
        public int ChannelCount
        {
            get { return _channels.Count; }
        }

        /// <summary>
        /// Gets/sets whether or not virtual channels support is
        /// enabled (default: false).
        /// </summary>
        public bool AllowVirtualChannels
        {
            get { return m_bAllowExecuteGraph; }
            set { m_bAllowExecuteGraph = value; }
        }

        public bool UpdateAllowed
        {
            get { return _allowUpdate; }
            set { _allowUpdate = value; }
        }

        /// <summary>
        /// True draws cached polylines through PlotLine. False draws one bar per bin through
        /// PlotBar, and harmonic bobbers then have no line points to attach to.
        /// </summary>
        public bool DrawLine
        {
            set { m_bDrawLine = value; }
        }

        /// <summary>
        /// Accelerometer limits of graph.
        /// </summary>
        public RangeD CurrentAccelDisplayRange
        {
            get { return _currentAccelerometerDisplayRange; }
            set
            {
                // SetVerticalDisplay writes to whichever range _currentAxisMic selects, so the
                // flag is forced to the accelerometer side for this call and restored afterwards,
                // leaving any drag state intact.
                bool origcurrentAxis = _currentAxisMic;
                _currentAxisMic = false;
                SetVerticalDisplay(value);
                _currentAxisMic = origcurrentAxis;
            }
        }

        /// <summary>
        /// Mic limits of graph.
        /// </summary>
        public RangeD CurrentMicDisplayRange
        {
            get { return _currentMicDisplayRange; }
            set
            {
                // Same pattern as the accelerometer setter: the flag temporarily selects the
                // microphone range, then goes back to its previous value.
                bool origcurrentAxis = _currentAxisMic;
                _currentAxisMic = true;
                SetVerticalDisplay(value);
                _currentAxisMic = origcurrentAxis;
            }
        }

        public BorderStyle BorderStyle
        {
            set
            {
                _borderStyle = value;

                // Recalculate the non-client area if the handle already exists.
                RecreateHandle();
                Invalidate();
            }
        }

        public int Page
        {
            get { return _pageIndex; }
            set { _pageIndex = value; }
        }

        public int PrintHeight
        {
            get { return m_iPrintHeight; }
            set { m_iPrintHeight = value; }
        }

        /// <summary>
        /// The currently displayed frequency mask (can be null if none is set).
        /// </summary>
        public FrequencyMask FrequencyMask
        {
            get
            {
                return _frequencyMask;
            }
            set
            {
                // Reference comparison: assigning the same mask object again does not refresh the
                // menu or repaint. CreateFrequencyMaskMenuItem must have run before any
                // assignment, because UpdateFrequencyMaskDependentUi sets properties on the menu
                // items it creates.
                if (!ReferenceEquals(_frequencyMask, value))
                {
                    _frequencyMask = value;
                    UpdateFrequencyMaskDependentUi();
                    Invalidate();
                }
            }
        }

        /// <summary>
        /// Gates both the drawing of bound boxes and their hit-testing in GetVibrationAt.
        /// </summary>
        public bool ActivateBoundBoxes
        {
            set { m_bActiveBoundBoxes = value; }
        }


        public bool HarmonicTrailActive
        {
            set { hideAllOtherMarkers = value; }
        }
        #endregion

        #region Delegates

        public delegate void OnHelpClickedPoint(Control sender, Vibration id);
        #endregion

        /// <summary>
        /// Returns the stored instance itself, so changing High or Low on the result changes what
        /// the graph shows.
        /// </summary>
        public RangeD RangeX
        {
            get { return m_rRangeX; }

            set { m_rRangeX = value; }
        }

        /// <summary>
        /// When zooming is disabled and no rectangle zoom is active, PaintControl copies this
        /// reference into RangeX on every paint, so both properties then refer to the same range
        /// object.
        /// </summary>
        public RangeD HorizontalRange { get; set; }

        /// <summary>
        /// Gets/sets the X axis display unit.
        /// </summary>
        public UnitBase XAxisDisplayUnit
        {
            get { return m_XAxisDisplayUnit; }
            set
            {
                // Only a mask needs an immediate repaint here, because FrequencyMaskPainter
                // receives this unit; other users of the unit pick it up on the next paint.
                if (!ReferenceEquals(m_XAxisDisplayUnit, value))
                {
                    m_XAxisDisplayUnit = value;
                    if (FrequencyMask != null)
                    {
                        Invalidate();
                    }
                }
            }
        }
        protected override CreateParams CreateParams
        {
            get
            {
                CreateParams createParams = base.CreateParams;

                // FixedSingle adds a window style bit and Fixed3D an extended style bit, so the
                // frame is drawn by the system and not by PaintControl; any other value adds
                // neither.
                switch (_borderStyle)
                {
                    case BorderStyle.FixedSingle:
                        createParams.Style |= unchecked((int) 0x800000L);
                        break;

                    case BorderStyle.Fixed3D:
                        createParams.ExStyle |= unchecked((int) 0x20000);
                        break;
                }

                return createParams;
            }
        }

        #region "Methods"

        /// <summary>
        /// Builds a modal prompt form each time it is called. The text box starts with the incoming
        /// value, and its text is written back whichever button closes the form, so callers must
        /// check for Cancel themselves. The form is at least 300 pixels wide, or wider if the label
        /// needs it.
        /// </summary>
        public static DialogResult InputBox(string title, string promptText, ref string value)
        {
            var form = new Form();
            var label = new Label();
            var textBox = new TextBox();
            var buttonOk = new Button();
            var buttonCancel = new Button();

            form.Text = title;
            label.Text = promptText;
            textBox.Text = value;
            buttonOk.Text = Resources.Caption_Ok;
            buttonCancel.Text = Resources.Caption_Cancel;

            buttonOk.DialogResult = DialogResult.OK;
            buttonCancel.DialogResult = DialogResult.Cancel;

            label.SetBounds(9, 20, 372, 13);
            textBox.SetBounds(12, 36, 372, 20);
            buttonOk.SetBounds(228, 72, 75, 23);
            buttonCancel.SetBounds(309, 72, 75, 23);

            label.AutoSize = true;
            textBox.Anchor |= AnchorStyles.Right;
            buttonOk.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            buttonCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;

            form.ClientSize = new Size(396, 107);
            form.Controls.AddRange(new Control[] {label, textBox, buttonOk, buttonCancel});
            form.ClientSize = new Size(Math.Max(300, label.Right + 10), form.ClientSize.Height);
            form.FormBorderStyle = FormBorderStyle.FixedDialog;
            form.StartPosition = FormStartPosition.CenterScreen;
            form.MinimizeBox = false;
            form.MaximizeBox = false;
            form.AcceptButton = buttonOk;
            form.CancelButton = buttonCancel;

            DialogResult dialogResult = form.ShowDialog();
            value = textBox.Text;
            return dialogResult;
        }

        public void ToggleZoom()
        {
            // Flips marquee mode; mouse up, the cursor and the icon highlight all read the new
            // state.
            _zoomButtonClick = !_zoomButtonClick;
        }

        public void SaveXml(XmlWriter w)
        {
            XmlHelper.WriteWithXmlSerializer(w, XmlElementFftLineGraphMarkers, m_UserMarkers);
        }

        public void LoadXml(XmlNode parent)
        {
            // A null parent clears the loading flag, so the next LoadObject takes its markers from
            // the binary stream.
            if (parent != null)
            {
                this.m_UserMarkers = XmlHelper.ReadWithXmlSerializer<UserDefinedMarkers>(
                    parent,
                    XmlElementFftLineGraphMarkers);
                // Tells LoadObject to keep these XML markers rather than the binary ones.
                this.m_bLoading = true;
            }
            else
            {
                this.m_bLoading = false;
            }

        }

        public void Save(BinaryWriter writer, Dictionary<string, byte[]> filesToEmbed)
        {
            // Markers are written in the legacy binary layout relative to the current plot area
            // and x range. The mask is added to the embed dictionary afterwards, mirroring the
            // read order in LoadObject.
            LegacyMouseMoveMarker.Save(writer, _plotAreas.OuterPlotArea, new Tuple<RangeD, UnitBase>(RangeX, m_XAxisDisplayUnit), m_UserMarkers, filesToEmbed);
            SaveFrequencyMask(filesToEmbed);
        }

        public void LoadObject(BinaryReader reader, AppendedFileDataReader appendedFileDataReader)
        {
            // The binary markers are always read, even when they are then discarded, so the reader
            // moves past them before anything else is read.
            UserDefinedMarkers userMarkers = LegacyMouseMoveMarker.Load(reader, _plotAreas.OuterPlotArea, new Tuple<RangeD, UnitBase>(RangeX, m_XAxisDisplayUnit), appendedFileDataReader);
            if (!m_bLoading)
            {
                this.m_UserMarkers = userMarkers;
            }

            LoadFrequencyMask(appendedFileDataReader);
        }

        public void LoadFrequencyMask(AppendedFileDataReader appendedFileDataReader)
        {
            // Without the OEM or feature licence the current mask is left untouched and the
            // embedded data is ignored.
            if (FrequencyMaskCapabilitiesEnabled)
            {
                // Cleared first, so a file without an embedded mask ends up showing none.
                DiscardFrequencyMask();
                byte[] maskData = appendedFileDataReader.GetEmbeddedFileData(FrequencyMaskFileTag, false).ToArray();
                if (maskData != null)
                {
                    using (var maskStream = new MemoryStream(maskData, false))
                    {
                        FrequencyMask mask = FrequencyMasks.FrequencyMask.Load(maskStream);
                        // Assigning through the property updates the mask menu and repaints.
                        FrequencyMask = mask;
                    }
                }
            }
        }

        public void Reset()
        {
            // Removes the first four channels, or none if fewer than four exist, and then always
            // inserts four new ones at indices 0 to 3. Reference channels appended after them keep
            // their positions relative to each other.
            RemoveChannels(HorizintalSpacingCount);
            CreateChannel(HorizintalSpacingCount);
            Invalidate();
        }

        public void CreateChannel(int count)
        {
            for (int i = 0; i < count; i++)
            {
                Color color = RandomColors.GetColor(i);
                // Inserting at i places the new channels in front of all existing ones, in order 0
                // to count-1, each coloured by its index.
                _channels.Insert(i, new FftLineGraphChannel(color));
            }
        }

        public void RemoveChannels(int count)
        {
            // Nothing is removed when there are fewer channels than requested.
            if (_channels.Count < count)
            {
                return;
            }
            // Removes the first count entries, working backwards so the remaining indices stay
            // valid.
            for (int i = count - 1; i >= 0; i--)
            {
                _channels.RemoveAt(i);
            }
        }

        public void SetHorizontalSpacing(int count)
        {
            _tableSize = count;
        }

        public void ResetUserMarkers()
        {
            ClearUserMarkers();
            Invalidate();
        }

        public void ClearFrequencyMarkers(int channel)
        {
            lock (_freqMarkerLock)
            {
                // channel must be a valid index into _channels.
                _channels[channel].RealTimeFrequencyMarkers.Clear();
            }
        }

        public void UpdateFrequencyPoint(Vibration key, double frequency, string tag, Color color, UnitBase unit)
        {
            lock (_freqMarkerLock)
            {
                // Real-time markers always live on the first channel, and DrawFrequencyMarkers
                // reads them from there; with no channels the update is dropped.
                FftLineGraphChannel channel1 = _channels.FirstOrDefault();

                if (channel1 == null)
                {
                    return;
                }
                channel1.RealTimeFrequencyMarkers.UpdateFrequencyPoint(key, (float)frequency, tag, color, unit);
            }
        }

        public void DrawXAxisInformation(Graphics g, Color color, Font font)
        {
            // One label per tick point, measured first so the widest label decides the spacing.
            var points = GetXLabelPoints();
            var temp = new List<TickLabel>(points.Length);
            using (SolidBrush brush = new SolidBrush(color))
            {
                float labelsWidth = 0;
                foreach (var p in points)
                {
                    try
                    {
                        // A label that fails to format is traced and skipped, so the tick points
                        // and labels can differ in number.
                        string xText = GetAxisPoint(p.X, RangeX);
                        float labelWidth = g.MeasureString(xText, font).Width;
                        labelsWidth = Math.Max(labelsWidth, labelWidth);
                        float labelOffset = g.MeasureString(xText, font).Height / 2f;
                        var xPoint = new Point((int) (p.X - labelWidth / 2.0), (int) (p.Y + labelOffset));
                        temp.Add(new TickLabel(xPoint, xText));

                    }
                    catch (Exception e)
                    {
                        Tracer.WriteException(System.Diagnostics.TraceLevel.Info, e.Message, e, true);
                    }
                }

                // If the labels would not fit side by side, every second one is drawn. For
                // example, Width 600 with a widest label of 70 fits about 8.6 labels; with 10
                // labels this gives a step of 2.
                var stepping = Width / labelsWidth < temp.Count
                                   ? 2
                                   : 1;
                for (int index = 0; index < temp.Count; index += stepping)
                {
                    var tup = temp[index];
                    g.DrawString(tup.Text, font, brush, tup.Position);
                }
            }
        }

        /// <summary>
        /// Leaves marquee mode, restores the cursor and clears any half-drawn zoom rectangle; the
        /// zoom stack is left unchanged.
        /// </summary>
        public void ResetUserZoom()
        {
            _zoomButtonClick = false;
            Cursor = Cursors.Default;
            UpdateAllowed = true;
            _zoomRectangle.Width = _zoomRectangle.X = 0;
            _zoomRectangle.Height = _zoomRectangle.Y = 0;
            Invalidate();
        }

        /// <summary>
        /// Prints the control into the specified <paramref name="g"/> context.
        /// </summary>
        /// <param name="g">The target graphics context.</param>
        /// <param name="area">The area into which the control should be printed.</param>
        public void Print(Graphics g, System.Drawing.Rectangle area)
        {
            // Renders the control through its own window graphics, then scales the returned bitmap
            // into the target area.
            Image globalArea = DumpScreen(CreateGraphics());
            g.DrawImage(globalArea, area);
        }

        /// <summary>
        /// Creates a bitmap image out of the graph.
        /// </summary>
        /// <param name="g">The graphics context to use.</param>
        /// <returns>A bitmap image containing the graph image.</returns>
        public Bitmap DumpScreen(Graphics g)
        {
            // Paints onto g first, then captures the control with DrawToBitmap and draws the
            // capture onto g unscaled. The returned bitmap belongs to the caller.
            PaintControl(g);

            Bitmap bitmap = new Bitmap(Width, Height);
            Graphics.FromImage(bitmap).Clear(SystemColors.Control);
            DrawToBitmap(bitmap, new Rectangle(0, 0, Width, Height));
            g.DrawImageUnscaled(bitmap, 0, 0);
            return bitmap;
        }

        public void SetData(SignalF data, int channelIndex, SIUnitBase yAxisUnits)
        {
            // Read-only channels keep their data; this overload also leaves the channel's x units
            // unchanged.
            if (!_channels[channelIndex].ReadOnly)
            {
                _channels[channelIndex].Data = data;
                _channels[channelIndex].YAxisUnits = yAxisUnits;
                _channels[channelIndex].MarkSignalLinePointsAsOutdated();
                // Reapplies both stored display ranges to every channel's RangeY, which also marks
                // all line caches outdated and repaints.
                ResetDisplayRanges();
            }
        }

        public void SetData(
            SignalF data, int channelIndex, UnitBase xAxisUnits, SIUnitBase yAxisUnits)
        {
            _channels[channelIndex].Data = data;
            _channels[channelIndex].YAxisUnits = yAxisUnits;
            _channels[channelIndex].XAxisUnits = xAxisUnits;
            // Unlike the three-argument overload, this one skips the ReadOnly check and also
            // switches the graph-wide x display unit.
            XAxisDisplayUnit = xAxisUnits;
            _channels[channelIndex].MarkSignalLinePointsAsOutdated();
            ResetDisplayRanges();
        }

        public void ResetDisplayRanges()
        {
            ResetMicDisplayRange();
            ResetAccelDisplayRange();
        }

        public void CreateBoundBoxMarker(double frequency, string marker, Vibration id)
        {
            // Only frequencies below the current x maximum are kept; a box rejected here is not
            // added back after a later zoom-out.
            if (RangeX.High > frequency)
            {
                _boundbox.Add(new MarkerBoundBox(frequency, marker, id));
            }
        }

        public ToolStripMenuItem CreateReferenceWaveformsMenuItem()
        {
            // Item order is fixed: Add at 0 and Remove all at 1. CreateReference and
            // RemoveWaveforms address index 1 directly, and CreateReference adds a separator when
            // exactly these two items exist.
            referenceWaveformsMenu = new ToolStripMenuItem(Resources.FFTBarGraph_CreateReference_Reference_Waveforms)
                                         {AutoSize = true};
            referenceWaveformsMenu.DropDown.AutoSize = true;

            var addWaveformsMenu = new ToolStripMenuItem(Resources.FFTBarGraph_GetRefMenu_Add)
                                       {AutoSize = true, Enabled = false};
            referenceWaveformsMenu.DropDownItems.Add(addWaveformsMenu);
            var removeAllwaveformsMenuitem = new ToolStripMenuItem(Resources.FFTBarGraph_GetRefMenu_RemoveAll)
                                                 {AutoSize = true, Enabled = false};
            removeAllwaveformsMenuitem.Click += OnClickvRemoveAllWaveforms;
            referenceWaveformsMenu.DropDownItems.Add(removeAllwaveformsMenuitem);

            return referenceWaveformsMenu;
        }

        public void CreateReference(
            NoiseVibrationHarshness.AnalyserUnit.IVibrationAnalyserAllChannelResults channelAllChannelResult, string description, double voltageToGScale)
        {
            if (!AllowVirtualChannels)
            {
                return;
            }


            if (channelAllChannelResult == null)
            {
                return;
            }
            // The unscaled spectrum is kept in the request so UpdateSignalFData can convert it
            // again into other units later.
            SignalScaleRequest referenceWaveformData = new SignalScaleRequest(
                channelAllChannelResult.UnitBase,
                new SoundPressureWeightings(), channelAllChannelResult.UnscaledSpectrum, voltageToGScale);

            var signalf = referenceWaveformData.Convert();
            // A conversion that yields no data adds nothing and shows no prompt.
            if (signalf.Data == null)
            {
                return;
            }

            // The default name is numbered from the current reference count plus one; the user can
            // edit it, and cancelling adds nothing.
            string name = String.Format(
                                        Resources.FFTBarGraph_CreateReference_Spectrum__0_,
                                        _executeWaveforms.Count + 1, description);

            if (InputBox(Resources.FFTBarGraph_CreateReference_Reference_Waveforms, Resources.FFTBarGraph_CreateReference_Enter_Name, ref name) == DialogResult.Cancel)
            {
                return;
            }

            // Colour indices start at 4, after the four measured-track colours, so each new
            // reference gets the next colour. The channel is created with the read-only flag.
            FftLineGraphChannel newChannel = new FftLineGraphChannel(
                                                                     RandomColors.GetColor(4 + _executeWaveforms.Count), signalf, name, true)
                                                 {YAxisUnits = channelAllChannelResult.UnitBase
                                                 };
            _channels.Add(newChannel);
            _executeWaveforms.Add(newChannel, referenceWaveformData);

            // Only the two fixed items exist before the first reference, so the separator is added
            // just once, ahead of the toggle buttons.
            if (referenceWaveformsMenu.DropDownItems.Count == 2)
            {
                referenceWaveformsMenu.DropDownItems.Add(new ToolStripSeparator());
            }

            // The Tag links the button to its channel; RemoveWaveforms finds dynamic buttons by
            // this tag, and UpdateSignalFData moves it to a rebuilt channel.
            var toggleItem = new ToolStripButton(newChannel.Name)
                                 {AutoSize = true, Checked = true, Tag = newChannel};
            toggleItem.Click += OnClickToggleWaveform;
            referenceWaveformsMenu.DropDownItems.Add(toggleItem);

            // Resize menu width to the largest menu item.
            int maxWidth = 0;
            // Only ToolStripMenuItem entries are measured; the toggle buttons are ToolStripButtons
            // and do not affect the width.
            foreach (var item in referenceWaveformsMenu.DropDownItems)
            {
                var menuItem = item as ToolStripMenuItem;
                if (menuItem != null && menuItem.Width > maxWidth)
                {
                    maxWidth = menuItem.Width;
                }
            }
            // Turns on Remove all, which is item 1.
            referenceWaveformsMenu.DropDownItems[1].Enabled = true;
            referenceWaveformsMenu.DropDown.Width = maxWidth;
            referenceWaveformsMenu.DropDown.Invalidate();
            referenceWaveformsMenu.DropDown.Refresh();
            Invalidate();
            // Gives the new channel the current y range of its axis and clears every line cache.
            ResetDisplayRanges();
        }

        public void InvalidateAllSignalDrawCache()
        {
            foreach (FftLineGraphChannel channel in _channels)
            {
                // Only marks the caches; the points are discarded and rebuilt during the next
                // paint.
                channel.MarkSignalLinePointsAsOutdated();
            }
        }

        public void ClearBoundBoxMarkers()
        {
            _boundbox.Clear();
        }

        public void UnZoomScreen()
        {
            // Clearing this allows PaintControl to reset RangeX from HorizontalRange again when
            // zooming is disabled.
            _zoomIn = false;
            if (_zoomStack.Count > 0)
            {
                RangeX = _zoomStack.Pop();
                // Channels whose y-range stack is empty are skipped, so a channel added after a
                // zoom is not affected.
                PopAllChannelRangeFromStack();
                InvalidateAllSignalDrawCache();
            }
        }

        public RangeD GetMaxMinAccelRange()
        {
            // The current lower bound is passed as the floor; GetMaxMinMagnitude returns null when
            // no channel data rises above it.
            return GetMaxMinMagnitude(_channels.Where(c => c.IsAccelerometerChannel()), _currentAccelerometerDisplayRange.Low);
        }

        public RangeD GetMaxMinMicRange()
        {
            return GetMaxMinMagnitude(_channels.Where(c => !c.IsAccelerometerChannel()), _currentMicDisplayRange.Low);
        }

        public void UpdateReferenceWaveformsUnitBase(SIUnitBase gScale, SIUnitBase splWeighting)
        {
            lock (_freqMarkerLock)
            {
                if (_executeWaveforms.Count == 0)
                {
                    return;
                }

                // As soon as any acceleration reference uses a unit other than gScale, every
                // acceleration reference is rebuilt.
                if (_executeWaveforms.Keys.Any(c => AccelerationUnitConverter.IsAcceleration(c.YAxisUnits) && !ReferenceEquals(c.YAxisUnits, gScale)))
                {
                    UpdateSignalFData(_executeWaveforms.Keys.Where(c => AccelerationUnitConverter.IsAcceleration(c.YAxisUnits)), gScale);
                }

                // The non-acceleration references get the same treatment with splWeighting.
                if (_executeWaveforms.Keys.Any(c => !AccelerationUnitConverter.IsAcceleration(c.YAxisUnits) && !ReferenceEquals(c.YAxisUnits, splWeighting)))
                {
                    UpdateSignalFData(_executeWaveforms.Keys.Where(c => !AccelerationUnitConverter.IsAcceleration(c.YAxisUnits)), splWeighting);
                }
            }
        }

        #endregion

        #region "Frequency mask methods"

        /// <summary>
        /// Returns true if the frequency mask capabilities should be enabled (based on license control).
        /// </summary>
        private static bool FrequencyMaskCapabilitiesEnabled
        {
            get
            {
                // Either licence path enables the mask menu and mask loading.
                bool oem = OemCapabilitiesEnabled;
                bool featureMask = FeatureMaskCapabilitiesEnabled;
                return oem || featureMask;
            }
        }

        /// <summary>
        /// Discards any frequency mask that is set for the control (including removing it from the control's view).
        /// </summary>
        public void DiscardFrequencyMask()
        {
            FrequencyMask = null;
        }

        public ToolStripMenuItem CreateFrequencyMaskMenuItem()
        {
            // The menu stays hidden without a licence, but it is still built so
            // UpdateFrequencyMaskDependentUi has items to update.
            frequencyMaskMenuItem = new ToolStripMenuItem(Resources.FFTBarGraph_Frequency_Mask) { AutoSize = true, Visible = FrequencyMaskCapabilitiesEnabled };
            frequencyMaskMenuItem.DropDown.AutoSize = true;

            frequencyMaskImportMenuItem = new ToolStripMenuItem(Resources.FFTBarGraph_Frequency_Mask_Import) { AutoSize = true };
            frequencyMaskImportMenuItem.Click += FrequencyMaskImportMenuItemClick;
            frequencyMaskRemoveMenuItem = new ToolStripMenuItem(Resources.FFTBarGraph_Frequency_Mask_Remove) { AutoSize = true };
            frequencyMaskRemoveMenuItem.Click += FrequencyMaskRemoveMenuItemClick;
            frequencyMaskSeparator = new ToolStripSeparator();
            // CheckOnClick makes each click flip Checked, which raises CheckedChanged and copies
            // the state onto the mask's Visible flag.
            frequencyMaskShowMenuItem = new ToolStripMenuItem(Resources.FFTBarGraph_Frequency_Mask_Show) { Checked = true, AutoSize = true, CheckOnClick = true };
            frequencyMaskShowMenuItem.CheckedChanged += FrequencyMaskShowMenuItemCheckedChanged;

            ToolStripItem[] frequencyMaskMenuItems = new ToolStripItem[]
                                                         {
                                                             frequencyMaskImportMenuItem, 
                                                             frequencyMaskRemoveMenuItem,
                                                             frequencyMaskSeparator,
                                                             frequencyMaskShowMenuItem
                                                         };
            frequencyMaskMenuItem.DropDownItems.AddRange(frequencyMaskMenuItems);
            // Sets the enabled and visible state of the items from whether a mask is already set.
            UpdateFrequencyMaskDependentUi();
            return frequencyMaskMenuItem;
        }

        /// <summary>
        /// Returns true if the OEM capabilities are enabled.
        /// </summary>
        private static bool OemCapabilitiesEnabled
        {
            get
            {
                OemType oem;
                bool oemEnabled = false;
                string oemId = FeaturesLookup.GetInstance().GetFeature("OemType");
                // A missing or unparsable feature value leaves the result false; only one specific
                // OemType value enables masks.
                if (Enum.TryParse(oemId, out oem))
                {
                    oemEnabled = oem == OemType.DortaTro;
                }
                return oemEnabled;
            }
        }

        /// <summary>
        /// Returns true if the feature mask capabilities are enabled.
        /// </summary>
        private static bool FeatureMaskCapabilitiesEnabled
        {
            get
            {
                // The value counts only when it is "true" after trimming, compared
                // case-insensitively; an absent feature defaults to an empty string and gives
                // false.
                return FeaturesLookup.GetFeatureUsingDefaultInstance("FrequencyMasksEnabled", string.Empty).Trim().Equals("true", StringComparison.OrdinalIgnoreCase);
            }
        }
        
        private void SaveFrequencyMask(IDictionary<string, byte[]> filesToEmbed)
        {
            if (FrequencyMask != null)
            {
                byte[] frequencyMaskData;
                using (var stream = new MemoryStream())
                {
                    FrequencyMask.Save(stream);
                    frequencyMaskData = stream.ToArray();
                }
                // Overwrites any entry with the same key. When there is no mask nothing is
                // written, so a later load finds no mask data.
                filesToEmbed[FrequencyMaskFileTag] = frequencyMaskData;
            }
        }

        #endregion

        #region "Drawing Stuff"

        protected override void Dispose(bool disposing)
        {
            // Only the file dialog is disposed here.
            base.Dispose(disposing);

            if (disposing)
            {
                _openFileDialog.Dispose();
            }
        }

        /// <summary>
        /// Called when the mouse wheel has been turned.
        /// </summary>
        protected override void OnMouseWheel(MouseEventArgs e)
        {
            // With zooming disabled the wheel does nothing to the ranges.
            if (m_bAllowZoom)
            {
                UpdateAllowed = false;
                // The wheel changes the x range, unless a vertical axis drag is in progress, in
                // which case it changes that axis's y range.
                if (!_rotateUpDown)
                {
                    ZoomOnMouseWheel(e.X, e.Delta);
                }
                else
                {
                    VerticalZoom(e.Delta);
                }
                // Ranges changed, so the cached line points must be rebuilt before the synchronous
                // Refresh.
                InvalidateAllSignalDrawCache();
                Refresh();
            }
            UpdateAllowed = true;
            base.OnMouseWheel(e);
        }

        /// <summary>
        /// Called when the mouse enters the control.
        /// </summary>
        protected override void OnMouseEnter(EventArgs e)
        {
            SetZoomCursor();
            base.OnMouseEnter(e);
        }

        /// <summary>
        /// Called when a mouse button is released.
        /// </summary>
        protected override void OnMouseUp(MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                // Releasing over the zoom-in icon does not apply a zoom, because the press there
                // only toggled marquee mode.
                if (_zoomButtonClick && !_rotateRightIconBounds.Contains(e.X, e.Y))
                {
                    UpdateAllowed = true;
                    // The rectangle is normalised first; ZoomToRectangle ignores rectangles with
                    // no area.
                    ZoomToRectangle(SharedDrawFunctions.TransformZoomRectangle(_zoomRectangle));
                    _zoomRectangle.Width = _zoomRectangle.X = 0;
                    _zoomRectangle.Height = _zoomRectangle.Y = 0;
                }
                else
                {
                    UpdateAllowed = true;
                    _clickedMarker = null;
                }
                // Ends any axis drag and resets the drag anchors to the origin.
                _rotateUpDown = false;
                _rotateLeftRight = false;
                _verticalDragPoint = new Point();
                _horizontalDragPoint = new Point();
                Refresh();
            }
            else if (e.Button == MouseButtons.Middle)
            {
                // Middle-button release undoes one zoom step.
                UnZoomScreen();
            }
            base.OnMouseUp(e);
        }

        /// <summary>
        /// Called when the mouse is moved.
        /// </summary>
        protected override void OnMouseMove(MouseEventArgs e)
        {
            SetZoomCursor();
            if (e.Button == MouseButtons.Left)
            {
                // A marker is dragged only when the cursor is not over a bobber or bound box.
                Vibration vibration = GetVibrationAt(e.Location);
                if (_zoomButtonClick)
                {
                    // The rectangle counts as started once mouse-down has stored its corner; its
                    // far edge is clamped to the outer plot area.
                    if (!_zoomRectangle.IsEmpty)
                    {
                        _zoomRectangle.Width = (int) Math.Min(Math.Max(e.X, _plotAreas.OuterPlotArea.Left), _plotAreas.OuterPlotArea.Right) - _zoomRectangle.X;
                        _zoomRectangle.Height = (int) Math.Min(Math.Max(e.Y, _plotAreas.OuterPlotArea.Top), _plotAreas.OuterPlotArea.Bottom) - _zoomRectangle.Y;
                    }
                }
                else if (_rotateUpDown)
                {
                    // Pixel movement since the last move event acts as the zoom delta. Moving down
                    // gives a positive delta, which enlarges the range.
                    int yDiff = e.Y - _verticalDragPoint.Y;
                    if (yDiff != 0)
                    {
                        VerticalZoom(yDiff);
                    }
                    _verticalDragPoint = new Point(e.X, e.Y);

                    UpdateAllowed = false;
                    Refresh();
                }
                else if (_rotateLeftRight)
                {
                    // Horizontal movement acts as a wheel delta; dragging right lowers the x
                    // maximum and so zooms in.
                    int xDiff = e.X - _horizontalDragPoint.X;
                    if (xDiff != 0)
                    {
                        ZoomOnMouseWheel(e.X, xDiff);
                    }
                    _horizontalDragPoint = new Point(e.X, e.Y);

                    UpdateAllowed = false;
                    Refresh();
                }
                else if (vibration == null && _channels.Count != 0 && _clickedMarker != null)
                {
                    // The y range and units of the first channel with units decide how the drag
                    // position maps to a marker value.
                    var firstItem = _channels.First(c => c != null && c.YAxisUnits != null);
                    var bounds = new Tuple<RangeD, UnitBase>(RangeX, m_XAxisDisplayUnit);
                    var selectedBand = new Tuple<RangeD, UnitBase>(firstItem.RangeY, firstItem.YAxisUnits);
                    _clickedMarker.MoveTo(new PointF(e.X, e.Y), _plotAreas.OuterPlotArea, bounds, selectedBand);
                }
                Refresh();
            }
            else if (e.Button == MouseButtons.None)
            {
                Vibration hoverVibration = GetVibrationAt(e.Location);

                Marker foundMarker = null;
                FftLineGraphChannel channel = _channels.FirstOrDefault(c => c != null && c.YAxisUnits != null);
                if (channel != null)
                {
                    var bounds = new Tuple<RangeD, UnitBase>(RangeX, m_XAxisDisplayUnit);
                    var selectedBand = new Tuple<RangeD, UnitBase>(channel.RangeY, channel.YAxisUnits);
                    foundMarker = m_UserMarkers.MarkerToHandle(new PointF(e.X, e.Y), _plotAreas.OuterPlotArea, bounds, selectedBand);
                }

                // Cursor priority: help over bobbers and bound boxes, then a split cursor over a
                // draggable non-harmonic marker, then the zoom marquee or the default.
                if (hoverVibration != null)
                {
                    this.Cursor = Cursors.Help;
                }
                else if (!_zoomButtonClick && foundMarker != null && !(foundMarker is HarmonicMarker))
                {
                    // A horizontal-orientation marker shows the vertical-split cursor, and a
                    // vertical one shows the horizontal-split cursor.
                    this.Cursor = foundMarker.Orientation == Orientation.Horizontal ? Cursors.VSplit : Cursors.HSplit;
                }
                else
                {
                    Cursor = (_zoomButtonClick && 
                             !_rotateRightIconBounds.Contains(e.X, e.Y) &&
                             !_rotateLeftIconBounds.Contains(e.X, e.Y)) ? VelbebexCursors.ZoomMarquee : Cursors.Default;
                }
            }
            // The icon areas are widened by one pixel so the hover highlight border is fully
            // redrawn.
            Invalidate(Inflate(_rotateRightIconBounds));
            Invalidate(Inflate(_rotateLeftIconBounds));
            Invalidate();
            base.OnMouseMove(e);
        }


        /// <summary>
        /// Called when a mouse button is pressed.
        /// </summary>
        protected override void OnMouseDown(MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                Invalidate(Inflate(_rotateRightIconBounds));
                Invalidate(Inflate(_rotateLeftIconBounds));
                Vibration clickedInsideHandle = GetVibrationAt(e.Location);

                // Priority on a left press: zoom-out icon, zoom-in icon, start of a marquee, help
                // tooltip on a bobber or bound box, and otherwise a marker grab or axis drag.
                bool rotateLeftBounds = _rotateLeftIconBounds.Contains(e.X, e.Y);
                bool rotateRightBounds = _rotateRightIconBounds.Contains(e.X, e.Y);

                if (rotateLeftBounds)
                {
                    UnZoomScreen();
                }
                else if (rotateRightBounds)
                {
                    ToggleZoom();
                }
                else if (_zoomButtonClick)
                {
                    // The marquee corner is clamped into the outer plot area, so a press outside
                    // still starts on its edge.
                    _zoomRectangle.X = (int) Math.Min(Math.Max(e.X, _plotAreas.OuterPlotArea.Left), _plotAreas.OuterPlotArea.Right);
                    _zoomRectangle.Y = (int) Math.Min(Math.Max(e.Y, _plotAreas.OuterPlotArea.Top), _plotAreas.OuterPlotArea.Bottom);
                    UpdateAllowed = false;
                }
                else if (clickedInsideHandle != null)
                {
                    _tipHelp.Hide();
                    // The tooltip is hidden first so it reappears for the newly clicked vibration.
                    _tipHelp.Show(clickedInsideHandle, this, Cursor.Position, true);
                }
                else
                {
                    _tipHelp.Hide();
                    Cursor.Current = VelbebexCursors.HandClosed;
                    if (_channels.FirstOrDefault(c => c != null && c.YAxisUnits != null) != null)
                    {
                        var firstItem = _channels.First(c => c != null && c.YAxisUnits != null);
                        var bounds = new Tuple<RangeD, UnitBase>(RangeX, m_XAxisDisplayUnit);
                        var selectedBand = new Tuple<RangeD, UnitBase>(firstItem.RangeY, firstItem.YAxisUnits);
                        _clickedMarker = m_UserMarkers.MarkerToHandle(new PointF(e.X, e.Y), _plotAreas.OuterPlotArea, bounds, selectedBand);
                    }
                    else
                    {
                        _clickedMarker = null;
                    }

                    // Axis drags start only when no marker was grabbed. The microphone column is
                    // tested before the accelerometer column and the x strip last.
                    if (_clickedMarker == null)
                    {
                        if (_micAxisBounds.Contains(e.X, e.Y))
                        {
                            _rotateUpDown = true;
                            _currentAxisMic = true;
                            _verticalDragPoint = new Point(e.X, e.Y);
                        }
                        else if (_accelerometerAxisBounds.Contains(e.X, e.Y))
                        {
                            _rotateUpDown = true;
                            _currentAxisMic = false;
                            _verticalDragPoint = new Point(e.X, e.Y);
                        }
                        else if (_xAxisDragBounds.Contains(e.X, e.Y))
                        {
                            _rotateLeftRight = true;
                            _horizontalDragPoint = new Point(e.X, e.Y);
                        }
                    }

                    // Stays false until mouse up sets it back, for grabs and drags alike.
                    UpdateAllowed = false;
                }
            }
            base.OnMouseDown(e);
        }


        /// <summary>
        /// Called when the graph is resized.
        /// </summary>
        protected override void OnResize(EventArgs e)
        {
            // Resizing invalidates the line caches and the cached layout, and switches the label
            // font between its two sizes at 800 pixels.
            _backgroundRectangle = new Rectangle(0, 0, Width, Height);
            InvalidateAllSignalDrawCache();
            FormatPageSizing();
            CalculateGraphWindow();
            UpdateAxisLabelFont();
            Refresh();
            base.OnResize(e);
        }

        protected void PaintControl(Graphics graphics)
        {
            graphics.FillRectangle(_regularBrush, _backgroundRectangle);
            // With no channels only the background is painted. Later steps that call First() on
            // the channels rely on this early return.
            if (_channels == null || _channels.Count == 0)
            {
                return;
            }

            // With zooming disabled and no rectangle zoom active, RangeX follows HorizontalRange
            // on every paint.
            if (!_zoomIn)
            {
                if (!m_bAllowZoom)
                {
                    CenterAndSizeGraph();
                }
            }

            // Drops caches marked outdated, so PlotLine rebuilds them below with the current
            // layout.
            RemoveOutdatedSignalLinePoints();
            // Bobber hit areas are rebuilt from scratch as markers are drawn during this paint.
            ClearHarmonicMarkerPositions();
            FormatPageSizing();
            // Both label columns are laid out from x = 0 towards the right, and _left grows by
            // each column's width. The "right" axis column is placed directly after the left one,
            // still to the left of the plot.
            _left = 0;
            FftLineGraphChannel leftAxisChannel = GetLeftMagnitudeBoundsChannel();
            if (leftAxisChannel != null && leftAxisChannel.RangeY.Length > 0 )
            {
                var start = _left;
                float labelOffset;
                _left += DrawYAxisInformation(graphics, Color.Black, leftAxisChannel.RangeY, _font,
                                              leftAxisChannel.YAxisUnits, _left, out labelOffset);
                // The hit area spans the column width and the plot height, lifted by half a label
                // height so the top label is included.
                _accelerometerAxisBounds = new Rectangle(start, (int)(Math.Round(_plotAreas.OuterPlotArea.Location.Y) - labelOffset / 2.0), _left - start, (int)_plotAreas.InnerPlotArea.Height);
            }
            else
            {
                _accelerometerAxisBounds = new Rectangle();
            }

            FftLineGraphChannel rightAxisChannel = GetRightMagnitudeBoundsChannel();
            if (rightAxisChannel != null && rightAxisChannel.RangeY.Length > 0)
            {
                var start = _left;
                float labelOffset;
                _left += DrawYAxisInformation(graphics, Color.Black, rightAxisChannel.RangeY, _font,
                                              rightAxisChannel.YAxisUnits, _left, out labelOffset);
                _micAxisBounds = new Rectangle(start, (int)(_plotAreas.OuterPlotArea.Location.Y - labelOffset / 2.0), _left - start, (int)_plotAreas.InnerPlotArea.Height);
            }
            else
            {
                _micAxisBounds = new Rectangle();
            }

            // When neither axis has a channel to label, the plot still starts LeftMargin pixels
            // in.
            if (_left == 0)
            {
                _left = LeftMargin;
            }

            // Must run after _left is known; the plot window is recomputed only if the width or
            // _left changed.
            CalculateGraphWindow();
            // The mask is drawn before the border, spectra and markers, so all of them appear on
            // top of it.
            DrawFrequencyMask(graphics);


            if (_rotateLeft != null && _rotateRight != null)
            {
                PositionPlusMinusBitmap();
                PlotPlusMinusBitmaps(graphics);
            }

            DrawPlotBorder(graphics);
            DrawAxisTitles(graphics);
            DrawTitle(graphics);
            DrawBoundBoxes(graphics);
            DrawZoomBox(graphics);

            DrawXAxisInformation(graphics, Color.Black, _font);

            // Start points of the legend dot rows, one row above each label column; each drawn
            // channel adds a dot in its own colour.
            var leftaxisride = new RectangleF(_accelerometerAxisBounds.X, _accelerometerAxisBounds.Top - MaxYLabelX, MaxYLabelX, MaxYLabelX);

            var rightaxisride = new RectangleF(_micAxisBounds.X, _micAxisBounds.Top - MaxYLabelX, MaxYLabelX, MaxYLabelX);
            foreach (FftLineGraphChannel channel in _channels)
            {
                if (channel.Data != null && channel.Active && channel.RangeY.Length > 0)
                {
                    PlotChannelLine(graphics, channel);

                    // Legend dots are drawn only when both axes have label columns.
                    if (!_micAxisBounds.IsEmpty && !_accelerometerAxisBounds.IsEmpty)
                    {
                        graphics.FillEllipse(new SolidBrush(channel.Color), channel.IsAccelerometerChannel() ? leftaxisride : rightaxisride);
                        if (channel.IsAccelerometerChannel())
                        {
                            leftaxisride.X += MaxYLabelX;
                        }
                        else
                        {
                            rightaxisride.X += MaxYLabelX;
                        }
                    }
                }
            }
            // Markers are drawn last so they stay on top of the spectra.
            DrawUserMarkers(graphics);
            DrawFrequencyMarkers(graphics, _channels);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            PaintControl(e.Graphics);

            base.OnPaint(e);
        }

        /// <summary>
        /// Converts the frequency to a bin and moves one bin lower when that neighbour holds a
        /// larger value. For example, bins 9 and 10 holding 5 and 3, with 10 as the converted bin,
        /// return 9. The second loop step adds 0 and changes nothing. Bins at the ends are used as
        /// converted.
        /// </summary>
        private static int GetChannelIndex(FftLineGraphChannel channel, double padMinXValueRpm)
        {
            int index = channel.Data.ConvertX(padMinXValueRpm);
            float value = channel.Data.Data[index];
            if (index > 1)
            {
                if (index < channel.Length - 1)
                {
                    for (int pos = -1; pos < 1; pos++)
                    {
                        if (channel.Data.Data[index + pos] > value)
                        {
                            index += pos;
                        }
                    }
                }
            }
            return index;
        }

        /// <summary>
        /// Returns the number of y-axis labels for a unit: 8 for decibel g, 9 for the SI
        /// acceleration unit, and 10 otherwise.
        /// </summary>
        private static int GetWidthForYRanges(SIUnitBase unit)
        {
            int width;
            if (unit is GForceDecibelBase)
            {
                width = GForceDecibelLabelCount;
            }
            else if (ReferenceEquals(unit, SiAccelerationBase.Instance))
            {
                width = SiAccelerationLabelCount;
            }
            else
            {
                width = 10;
            }
            return width;
        }

        /// <summary>
        /// A label that would overlap one already drawn is skipped. The returned width is the
        /// running maximum over the labels that were drawn.
        /// </summary>
        private static double PlotYLabel(Graphics graphics, Font font, SIUnitBase unit, int left, double current, double positionY, List<RectangleF> previousBounds, SolidBrush brush, double maxWidth)
        {
            string yText = NumericFormatter.FormatValue(unit.Create(current));
            SizeF labelSize = graphics.MeasureString(yText, font);
            double y = positionY - labelSize.Height / 2f;
            var labelBounds = new RectangleF(left, (float)y, labelSize.Width, labelSize.Height);
            if (!previousBounds.Any(p => labelBounds.IntersectsWith(p)))
            {
                graphics.DrawString(yText, font, brush, labelBounds.Location);
                previousBounds.Add(labelBounds);
                maxWidth = Math.Max(maxWidth, labelSize.Width);
            }
            return maxWidth;
        }

        /// <summary>
        /// Builds the smallest y span allowed after a rectangle zoom, centred on current. For
        /// example, a g-based channel centred at 0.5 gets 0.4999995 to 0.5000005.
        /// </summary>
        private static RangeD CalculateAxisRange(FftLineGraphChannel channel, double current)
        {
            SIUnitBase unit = channel.YAxisUnits;
            double halfRange;
            if (unit is GForceBase)
            {
                halfRange = MinGForceBoost;
            }
            else if (unit is SiAccelerationBase)
            {
                halfRange = 1e-5;
            }
            else
            {
                halfRange = 1;
            }
            double halfRangeforTracking = halfRange / 2;
            return new RangeD(current - halfRangeforTracking, current + halfRangeforTracking);
        }

        private static void ShowFrequencyMaskImportDialogUnsupportedFileTypeALert()
        {
            ShowFrequencyMaskImportDialogErrorAlert(Resources.FftLineGraphFrequencyMaskImportFileTypeUnsupported);
        }

        private static void ShowFrequencyMaskImportDialogErrorAlert(string message)
        {
            MessageBox.Show(message, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        private static void ShowFrequencyMaskImportDialogInformationAlert(string message)
        {
            MessageBox.Show(message, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        /// <summary>
        /// Finds the largest finite RangeY.High among channels with data. It returns null when no
        /// data exists or the maximum does not exceed padMinValue; otherwise the range runs from
        /// padMinValue to 10% above the maximum, so a peak of 2 with floor 0 gives 0 to 2.2.
        /// </summary>
        private static RangeD GetMaxMinMagnitude(IEnumerable<FftLineGraphChannel> channels, double padMinValue)
        {
            double newMaxValue = double.MinValue;
            foreach (FftLineGraphChannel channel1 in channels)
            {
                if (channel1.Data == null)
                {
                    continue;
                }
                SignalF signalF = channel1.Data;
                if (newMaxValue < signalF.RangeY.High && !double.IsInfinity(signalF.RangeY.High))
                {
                    newMaxValue = signalF.RangeY.High;
                }
            }
            if (!(newMaxValue > padMinValue) || newMaxValue == double.MinValue)
            {
                return null;
            }
            return new RangeD(padMinValue, newMaxValue * 1.1);
        }

        /// <summary>
        /// True while a vertical axis drag is active; mouse moves and the wheel then change the y
        /// range instead of the x range.
        /// </summary>
        bool _rotateUpDown;
        /// <summary>
        /// Grows the rectangle by one pixel on each side, because DrawRectangle's outline extends
        /// past the right and bottom edges of the given bounds.
        /// </summary>
        private static Rectangle Inflate(Rectangle rectangle)
        {
            return new Rectangle(rectangle.Location.X - 1, rectangle.Location.Y - 1, rectangle.Size.Width + 2, rectangle.Size.Height + 2);
        }

        private void CalculateGraphWindow()
        {
            // Skips the work unless the width or the label-column width has changed since the last
            // layout.
            if (_lastUpdatedWidth == Width)
            {
                if (_lastUpdatedLeft == _left)
                {
                    return;
                }
            }
            _lastUpdatedWidth = Width;
            _lastUpdatedLeft = _left;
            _plotAreas.InnerPlotArea.X = _left;
            _plotAreas.InnerPlotArea.Y = BottomMargin;
            // The plot spans from the label columns to LeftMargin pixels short of the right edge.
            // For example, Width 800 with _left 60 gives an inner width of 690 starting at x 60.
            _plotAreas.InnerPlotArea.Width = Width - (_left + LeftMargin);
            // The outer area is one pixel larger to the left and top; it holds the border and is
            // the reference for pixel-to-value mapping and markers.
            _plotAreas.OuterPlotArea.X = _plotAreas.InnerPlotArea.X - 1f;
            _plotAreas.OuterPlotArea.Y = _plotAreas.InnerPlotArea.Y - 1f;
            _plotAreas.OuterPlotArea.Width = _plotAreas.InnerPlotArea.Width + 1f;
            // Full-width strip 50 pixels tall, starting at a y equal to the inner plot height.
            _xAxisDragBounds = new Rectangle(0, (int)_plotAreas.InnerPlotArea.Height, Width, 50);
            InvalidateAllSignalDrawCache();
            Invalidate();
        }

        private Point[] GetXLabelPoints()
        {
            var points = new Point[_tableSize];
            // Ticks are spaced width / count apart from the left edge, so none falls on the right
            // edge. For example, a width of 700 with 10 labels puts ticks at offsets 0, 70, up to
            // 630.
            float step = _plotAreas.OuterPlotArea.Width / _tableSize;
            for (int index = 0; index < _tableSize; index++)
            {
                int x = (int)(_plotAreas.OuterPlotArea.X + index * step);
                int y = (int)((int)_plotAreas.OuterPlotArea.Y + _plotAreas.OuterPlotArea.Height);
                points[index] = new Point(x, y);
            }
            return points;
        }

        private void FormatPageSizing()
        {
            // Runs only when the height has changed since the last call.
            if (_lastUpdatedHeight == Height)
            {
                return;
            }
            _lastUpdatedHeight = Height;
            // Leaves 55 pixels for the top offset and the x labels. A height of 400 gives an inner
            // plot 345 pixels tall starting at y 25.
            _plotAreas.InnerPlotArea.Height = Height - 55;
            _plotAreas.OuterPlotArea.Height = _plotAreas.InnerPlotArea.Height + 1f;
        }

        private void InitalizeFrequencyMaskFileDialog()
        {
            // Only CSV files are offered; the click handler checks the extension again after the
            // dialog closes.
            string filter = Resources.FftLineGraphFrequencyMaskImportDialogFilterCsvFiles + " (*.csv)|*.csv";
            _openFileDialog = new OpenFileDialog
                                  {
                                      CheckFileExists = true,
                                      Multiselect = false,
                                      DefaultExt = "csv",
                                      Filter = filter,
                                      FilterIndex = 0,
                                      AddExtension = false,
                                      DereferenceLinks = true,
                                      InitialDirectory = string.Empty,
                                      RestoreDirectory = false,
                                      SupportMultiDottedExtensions = true,
                                      ShowHelp = false,
                                      Title = Resources.FftLineGraphFrequencyMaskImportDialogTitle
                                  };
        }

        private Vibration GetVibrationAt(Point location)
        {
            // Bound boxes are tested before harmonic bobbers, and within each collection the first
            // hit wins.
            if (m_bActiveBoundBoxes)
            {
                foreach (MarkerBoundBox box in _boundbox)
                {
                    if (box.Rect.Contains(location))
                    {
                        return box.Id;
                    }
                }
            }
            foreach (KeyValuePair<Vibration, Rectangle> point in _harmonicPoints)
            {
                if (point.Value.Contains(location))
                {
                    return point.Key;
                }
            }
            return null;
        }

        private void PlotBar(Graphics graphics, int index, float yPoint, float xWidth, Brush brush, RangeD range)
        {
            RectangleF rect = GetPlotBarPosition(index, xWidth, yPoint, range);
            graphics.FillRectangle(brush, rect);
        }

        private RectangleF GetPlotBarPosition(int index, float xWidth, float yPoint, RangeD range)
        {
            // The bar height is the value's share of range.High, so range.Low is not subtracted.
            // The top is measured from the control height minus the outer top offset.
            double barHeightFactor = (yPoint / range.High) * _plotAreas.OuterPlotArea.Height;
            double xPos = _plotAreas.InnerPlotArea.X + (index * xWidth);
            double yPos = Height - _plotAreas.OuterPlotArea.Y - barHeightFactor;
            return new RectangleF((float)xPos, (float)yPos, xWidth, (float)barHeightFactor);
        }

        private void PlotChannelLine(Graphics graphics, FftLineGraphChannel channel)
        {
            SignalF signalF = channel.Data;
            if (m_bDrawLine)
            {
                PlotLine(graphics, channel, channel.Color);
            }
            else
            {
                // Bars are drawn only when the channel's data covers the current x maximum; each
                // of the endIndex bins gets an equal slice of the plot width.
                if (signalF.RangeX.Includes(RangeX.High))
                {
                    int endIndex = signalF.ConvertX(RangeX.High);
                    float xStepSize = _plotAreas.OuterPlotArea.Width / endIndex;

                    for (int index = 0; index < endIndex; index++)
                    {
                        PlotBar(graphics, index, signalF.Data[index], xStepSize, channel.Brush, channel.RangeY);
                    }
                }
            }
        }

        private void PlotLine(Graphics graphics, FftLineGraphChannel channel, Color color)
        {
            RangeD range = channel.RangeY;
            Pen pen = new Pen(color);
            int indexes = GetAmountofIndexes(channel);

            if (indexes == 0)
            {
                return;
            }

            float xWidth = GetXStepSize(indexes);

            // Points are rebuilt only when the cache was cleared; otherwise the previously
            // computed points are drawn again unchanged.
            if (channel.SignalLinePoints == null)
            {
                var points = new List<PointF>();
                int startIndex = GetStartIndex(channel);
                for (int index = 0; index < indexes; index++)
                {
                    int realIndex = index + startIndex;
                    if (realIndex < channel.Data.Length)
                    {
                        float xPos = _plotAreas.OuterPlotArea.X + (index * xWidth);

                        // Position within the y range, as 0 at Low and 1 at High. For example, a
                        // range of 0 to 0.5 with value 0.25 gives 0.5, which on a 346-pixel plot
                        // with bottom 370 puts the point at y 197.
                        float yFraction = (float)(1 / range.Length) * (channel.Data.Data[realIndex] - (float)range.Low);
                        float rawYPos = _plotAreas.OuterPlotArea.Bottom - (_plotAreas.OuterPlotArea.Height * yFraction);

                        // Clamp the value in case it exceeds the graph's top or bottom bounds.
                        float clampedYPos = Math.Max(rawYPos, _plotAreas.OuterPlotArea.Top);
                        clampedYPos = Math.Min(clampedYPos, _plotAreas.OuterPlotArea.Bottom);
                        points.Add(new PointF(xPos, clampedYPos));
                    }
                }
                channel.SignalLinePoints = points.ToArray();
            }

            // DrawLines needs at least two points.
            if (channel.SignalLinePoints.Length > 1)
            {
                graphics.DrawLines(pen, channel.SignalLinePoints);
            }
        }

        private int GetStartIndex(FftLineGraphChannel channel)
        {
            // Drawing starts at the bin for RangeX.Low, or at the first bin when Low lies outside
            // the channel's x range.
            if (!channel.Data.RangeX.Includes(RangeX.Low))
            {
                return 0;
            }
            return channel.Data.ConvertX(RangeX.Low);
        }

        private float GetXStepSize(int indexes)
        {
            return _plotAreas.OuterPlotArea.Width / indexes;
        }

        private int GetAmountofIndexes(FftLineGraphChannel channel)
        {
            double padMaxValue;
            // For frequency units the count comes from the length of the x range. For other units
            // the x maximum is converted to Hz first. A value beyond the data's range means every
            // bin is drawn.
            if (channel.XAxisUnits is FrequencyBase)
            {
                padMaxValue = RangeX.Length;
            }
            else
            {
                padMaxValue = FrequencyUnitConverter.RpmToHz(RangeX.High, channel.XAxisUnits);
            }

            if (padMaxValue > channel.Data.RangeX.High)
            {
                return channel.Data.Length;
            }

            return channel.Data.ConvertX(padMaxValue);
        }

        private void ClearUserMarkers()
        {
            // Two horizontal and two vertical markers, all inactive, plus an inactive harmonic
            // marker showing 5 harmonics.
            m_UserMarkers = new UserDefinedMarkers
                                {
                                    HorizontalMarkers = new[]
                                                            {
                                                                new Marker {Active = false, Orientation = Orientation.Horizontal, Value = 0, InactivePosition = InactivePosition.LowerLimit},
                                                                new Marker {Active = false, Orientation = Orientation.Horizontal, Value = 0, InactivePosition = InactivePosition.LowerLimit}
                                                            },
                                    VerticalMarkers = new[]
                                                          {
                                                              new Marker {Active = false, Orientation = Orientation.Vertical, Value = 0, InactivePosition = InactivePosition.UpperLimit},
                                                              new Marker {Active = false, Orientation = Orientation.Vertical, Value = 0, InactivePosition = InactivePosition.UpperLimit}
                                                          },
                                    HarmonicMarker = new HarmonicMarker {Active = false, Orientation = Orientation.Horizontal, Value = 0, DisplayHarmonics = 5}
                                };
        }

        private void PopAllChannelRangeFromStack()
        {
            foreach (FftLineGraphChannel channel in _channels)
            {
                if (!channel.RangeStackEmpty)
                {
                    channel.PopYRange();
                }
            }
        }

        private void FftLineGraphMouseLeave(object sender, EventArgs e)
        {
            // MouseLeave also fires when the cursor moves onto a child window, so the tooltip is
            // hidden only if the cursor is really outside.
            if (!ClientRectangle.Contains(PointToClient(Cursor.Position)))
            {
                _tipHelp.Hide();
            }
        }

        private void ZoomOnMouseWheel(int x, int delta)
        {
            // The cursor offset cancels out in start - end, so change equals -unitsPerPixel *
            // delta and only RangeX.High moves. For example, a range 1000 long over 500 pixels
            // with delta 120 lowers High by 240.
            float unitsPerPixel = (float)(RangeX.Length / _plotAreas.OuterPlotArea.Width);
            float offset = x - _plotAreas.InnerPlotArea.X;
            float start = unitsPerPixel * offset;
            float end = unitsPerPixel * (offset + delta);
            float change = start - end;
            double newHigh = FrequencyUnitConverter.RpmToHz(RangeX.High + change, m_XAxisDisplayUnit);
            RangeD maxRange = GetMaxChannelRange();
            // The change is applied only if the new maximum, converted to Hz, stays at least 5 and
            // below the length of the widest channel range. It is applied in place to the RangeX
            // instance.
            if (newHigh >= 5 && newHigh < maxRange.Length)
            {
                RangeX.High += change;
            }
            InvalidateAllSignalDrawCache();
        }

        private void VerticalZoom(int delta)
        {
            // Delta 120 gives a factor of 1.2. A positive delta grows the range length by 1 +
            // factor, here 2.2 times. A negative delta scales High by 1 + factor and never goes
            // below GetLowThreshold, so -50 halves High.
            double factor = delta / 100d;
            if (delta > 0)
            {
                // Works on a copy because the display range instance is shared by every channel on
                // that axis until SetVerticalDisplay replaces it.
                var range = new RangeD(_currentAxisMic ? CurrentMicDisplayRange : CurrentAccelDisplayRange);
                range.Length *= 1 + factor;
                SetVerticalDisplay(range);
            }
            else
            {
                var range = new RangeD(_currentAxisMic ? CurrentMicDisplayRange : CurrentAccelDisplayRange);
                double high = Math.Max(range.High * (1 + factor), GetLowThreshold());
                range.High = high;
                SetVerticalDisplay(range);
            }
        }

        private double GetLowThreshold()
        {
            SIUnitBase accelerationUnit = IEnumerableTools.NotNull(_channels)
                                                          .Select(c => c.YAxisUnits)
                                                          .FirstOrDefault(u => AccelerationUnitConverter.IsAcceleration(u));
            // On the accelerometer axis the floor comes from the first acceleration unit found;
            // the microphone axis, or an axis with no acceleration unit, falls back to
            // MinGForceBoost.
            if (!_currentAxisMic)
            {
                if (accelerationUnit != null)
                {
                    return GraphScales.GetFftGraphLowThreshold(accelerationUnit);
                }
            }
            return MinGForceBoost;
        }

        private void DrawBoundBoxLine(Graphics graphics, MarkerBoundBox box)
        {
            // x is CentralFrequency divided by RangeX.High, scaled to the plot width from its left
            // edge. A zero High gives a non-finite value, and the box is then skipped.
            float x = (float)(1d / RangeX.High * box.CentralFrequency * _plotAreas.OuterPlotArea.Width) + _plotAreas.OuterPlotArea.Left;
            if (float.IsInfinity(x) || float.IsNaN(x))
            {
                return;
            }
            float y = _plotAreas.InnerPlotArea.Y - 12.8f;
            // A 16-pixel hit square centred 12.8 pixels above the plot top; DrawBoundBoxLabel
            // later replaces it with the label's rectangle.
            box.Rect = new Rectangle((int)(x - 8f), (int)(y - 8f), 16, 16);
            Pen pen = new Pen(Color.FromArgb(50, Color.Black));
            graphics.DrawLine(pen, x, y + 8f, x, _plotAreas.InnerPlotArea.Bottom);
            pen.Dispose();
        }

        private void DrawHarmonicMarker(Graphics graphics, List<FftLineGraphChannel> channels, BobbingHarmonicMarker marker)
        {
            FftLineGraphChannel measuredChannel = GetFirstMeasuredChannel();
            // Markers at zero or negative frequencies, or above the measured data's x range, are
            // not drawn.
            if (measuredChannel == null || measuredChannel.Data == null || (marker.Frequency <= 0f || marker.Frequency > measuredChannel.Data.RangeX.High))
            {
                return;
            }
            int index = GetChannelIndex(measuredChannel, marker.Frequency);
            // The x position comes from the first measured channel's cached line points. In bar
            // mode, or when the bin lies outside the drawn span, there are no points and the
            // marker is skipped.
            int pointIndex = index - GetStartIndex(measuredChannel);
            if (pointIndex < 0 || measuredChannel.SignalLinePoints == null || pointIndex >= measuredChannel.SignalLinePoints.Length)
            {
                return;
            }
            double x = measuredChannel.SignalLinePoints[pointIndex].X;
            float y = _plotAreas.OuterPlotArea.Bottom;
            // The bobber sits on the highest of the measured channels' values at that bin;
            // reference waveforms are ignored, and y is clamped to the plot top.
            foreach (FftLineGraphChannel channel in channels)
            {
                if (channel != null && channel.Data != null && !_executeWaveforms.ContainsKey(channel))
                {
                    float value = channel.Data.Data[index];
                    RangeD range = channel.RangeY;
                    float fraction = (float)(1d / range.Length) * (value - (float)range.Low);
                    y = Math.Min(_plotAreas.OuterPlotArea.Y + _plotAreas.OuterPlotArea.Height - _plotAreas.OuterPlotArea.Height * fraction, y);
                }
            }
            if (y < _plotAreas.OuterPlotArea.Y)
            {
                y = _plotAreas.OuterPlotArea.Y;
            }
            var bobber = new Rectangle((int)x - HalfBobberSize, (int)y - HalfBobberSize, BobberSize, BobberSize);
            AddHarmonicPoint(marker.Id, bobber);
            Brush brush = new SolidBrush(marker.Color);
            graphics.FillRectangle(brush, bobber);
            graphics.DrawString(marker.Code, _markerFont, Brushes.Black, bobber.X + BobberSize, bobber.Y);
        }

        private void AddHarmonicPoint(Vibration vibration, Rectangle bounds)
        {
            // A bobber fully inside an existing one is moved up by twice its height, 16 pixels for
            // each such overlap, so stacked markers stay visible. Assigning by key replaces any
            // earlier rectangle for the same vibration.
            foreach (Rectangle existing in _harmonicPoints.Values)
            {
                if (existing.Contains(bounds))
                {
                    bounds.Y -= bounds.Height * 2;
                }
            }
            _harmonicPoints[vibration] = bounds;
        }

        private void DrawFrequencyMarkers(Graphics graphics, List<FftLineGraphChannel> channels)
        {
            lock (_freqMarkerLock)
            {
                // Reads the markers stored on the first channel under the same lock
                // UpdateFrequencyPoint takes; disabled markers, or markers without a vibration,
                // are skipped.
                foreach (BobbingHarmonicMarker marker in channels.First().RealTimeFrequencyMarkers.FrequencyMarkers.Values)
                {
                    if (marker.Id != null && marker.Id.Enabled)
                    {
                        DrawHarmonicMarker(graphics, channels, marker);
                    }
                }
            }
        }

        private void DrawBoundBoxLabel(Graphics graphics, MarkerBoundBox box)
        {
            Rectangle rect = box.Rect;
            string text = box.Marker;
            SolidBrush brush = new SolidBrush(Color.Black);
            // The label text is drawn first and then a semi-transparent fill is painted over it,
            // followed by an outline.
            var labelRect = new Rectangle(rect.X, rect.Y, (int)graphics.MeasureString(text, _xAxisLabelFontLarge).Width, (int)graphics.MeasureString(text, _xAxisLabelFontLarge).Height);
            graphics.DrawString(text, _xAxisLabelFontLarge, brush, rect.X, rect.Y);
            Color fillColor = Color.FromArgb(155, Color.CornflowerBlue);
            graphics.FillRectangle(new SolidBrush(fillColor), labelRect);
            graphics.DrawRectangle(_regularPen, labelRect);
            // The label rectangle becomes the click target used by GetVibrationAt until the next
            // paint recomputes it.
            box.Rect = labelRect;
        }

        private void DrawBoundBoxes(Graphics graphics)
        {
            if (m_bActiveBoundBoxes)
            {
                foreach (MarkerBoundBox box in _boundbox)
                {
                    // A box is drawn only while its last rectangle lies inside the control's
                    // Bounds.
                    if (Bounds.Contains(box.Rect))
                    {
                        DrawBoundBoxLine(graphics, box);
                        DrawBoundBoxLabel(graphics, box);
                    }
                }
            }
        }

        private void DrawPlotBorder(Graphics graphics)
        {
            graphics.DrawRectangle(_regularPen, Rectangle.Round(_plotAreas.OuterPlotArea));
        }

        private int DrawYAxisInformation(Graphics graphics, Color color, RangeD range, Font font, SIUnitBase units, int left, out float labelOffset)
        {
            // The height of one text line, returned so the axis hit area can be lifted by half a
            // label.
            labelOffset = graphics.MeasureString("X", font).Height;
            double height = _plotAreas.OuterPlotArea.Height;
            float bottom = _plotAreas.OuterPlotArea.Bottom - 1f;
            SolidBrush brush = new SolidBrush(color);
            double maxWidth = 16d;
            int labelCount = GetWidthForYRanges(units);
            var previousBounds = new List<RectangleF>(labelCount);
            double value;
            double position;
            // With n labels the positions are spaced (height - 1)/(n - 1) apart from the bottom,
            // and the first and last labels show Low and High exactly. For example, 8 labels on a
            // plot 346 pixels tall are about 49.4 pixels apart.
            if (labelCount > 1 && height > 1)
            {
                int lastIndex = labelCount - 1;
                for (int index = 0; index < labelCount; index++)
                {
                    position = bottom - (height - 1) * index / lastIndex;
                    if (index == 0)
                    {
                        value = range.Low;
                    }
                    else if (index == lastIndex)
                    {
                        value = range.High;
                    }
                    else
                    {
                        value = range.Low + (bottom - position) * range.Length / (height - 1);
                    }
                    maxWidth = PlotYLabel(graphics, font, units, left, value, position, previousBounds, brush, maxWidth);
                }
            }
            value = 0;
            // Pixel row for value 0. A short zero tick is drawn there when it is inside the plot
            // and clear of every drawn label.
            position = bottom - (value - range.Low) * (height - 1) / range.Length;
            var zeroLine = new RectangleF(left, (float)position, (float)(maxWidth / 2), 1f);
            bool overlapsLabel = previousBounds.Any(r => r.IntersectsWith(zeroLine));
            var visibleRange = new RangeD(bottom - height, bottom);
            if (!overlapsLabel && visibleRange.Includes(zeroLine.Y))
            {
                using (Pen pen = new Pen(color))
                {
                    GraphicsExtensionMethods.SafeDrawLine(graphics, pen, new PointF(zeroLine.X, zeroLine.Y), new PointF(zeroLine.Right, zeroLine.Y));
                }
            }
            int labelsWidth = (int)Math.Ceiling(maxWidth);
            // When the channels use more than one unit, the column must also fit a legend: 10
            // pixels per active channel of this unit plus one. Two active channels give 30.
            int legendWidth = IEnumerableTools.NotNull(_channels.Select(c => c.YAxisUnits)).Any(u => !ReferenceEquals(u, units))
                                  ? 10 * (IEnumerableTools.NotNull(_channels).Count(c => c.Active && ReferenceEquals(c.YAxisUnits, units)) + 1)
                                  : 0;
            return Math.Max(labelsWidth, legendWidth);
        }

        private void DrawAxisTitles(Graphics graphics)
        {
            // The x title is right-aligned at the control edge along the plot bottom, and the y
            // title sits at x 2, halfway between the top and the plot.
            graphics.DrawString(m_XLabel, _normalFont, Brushes.Black, Width - graphics.MeasureString(m_XLabel, _normalFont).Width, _plotAreas.OuterPlotArea.Y + _plotAreas.OuterPlotArea.Height);
            graphics.DrawString(m_YLabel, _normalFont, Brushes.Black, 2f, _plotAreas.OuterPlotArea.Y / 2f);
        }

        private void DrawTitle(Graphics graphics)
        {
            // Centred horizontally, offset down by half the title's text height.
            int x = Width / 2 - (int)(graphics.MeasureString(m_sTitle, _titleFont).Width / 2f);
            int y = (int)(graphics.MeasureString(m_sTitle, _titleFont).Height * 0.5);
            graphics.DrawString(m_sTitle, _titleFont, Brushes.Black, x, y);
        }

        private void DrawUserMarkers(Graphics graphics)
        {
            var bounds = new Tuple<RangeD, UnitBase>(RangeX, m_XAxisDisplayUnit);
            IEnumerable<FftLineGraphChannel> channels = _channels.Where(c => c != null && c.YAxisUnits != null);
            // Markers need a channel with y units to map values; without one, none are drawn.
            if (channels.Any())
            {
                new MarkerGeometry(m_UserMarkers, bounds, channels, _plotAreas.OuterPlotArea, graphics, PointToClient(MousePosition), _clickedMarker).Render();
            }
        }

        private double GetXAxisValue(int x, RangeD range)
        {
            // Linear mapping from pixel to x value over the outer area. For example, outer X 59
            // and width 691 with a range of 0 to 1000 map pixel 404.5 to 500.
            return 1d / _plotAreas.OuterPlotArea.Width * ((double)x - _plotAreas.OuterPlotArea.X) * range.Length + range.Low;
        }

        private double GetYAxisValue(int y, RangeD range)
        {
            // A plot with no height maps every pixel to Low instead of dividing by zero.
            if (_plotAreas.OuterPlotArea.Height == 0f)
            {
                return range.Low;
            }
            double distance = (double)_plotAreas.OuterPlotArea.Bottom - y;
            double fraction = 1d / _plotAreas.OuterPlotArea.Height * distance;
            return range.Length * fraction + range.Low;
        }

        private string GetAxisPoint(int x, RangeD range)
        {
            double value = GetXAxisValue(x, range);
            // Rounded to two decimals, with halves rounded away from zero, before unit formatting.
            value = Math.Round(value, 2, MidpointRounding.AwayFromZero);
            return NumericFormatter.FormatValue(m_XAxisDisplayUnit.Create(value));
        }

        private FftLineGraphChannel GetFirstMeasuredChannel()
        {
            // The first channel with data that is not a reference waveform; harmonic bobbers
            // attach to it.
            return IEnumerableTools.NotNull(IEnumerableTools.NotNull(_channels).Where(IsMeasuredChannel)).FirstOrDefault();
        }

        private FftLineGraphChannel GetLeftMagnitudeBoundsChannel()
        {
            // The first active accelerometer channel with data supplies the first label column.
            return IEnumerableTools.NotNull(_channels)
                                   .Where(c => c.IsAccelerometerChannel())
                                   .FirstOrDefault(c => c.Data != null && c.Active);
        }

        private FftLineGraphChannel GetRightMagnitudeBoundsChannel()
        {
            // The first active non-accelerometer channel with data supplies the second label
            // column, which is also drawn on the left side.
            return IEnumerableTools.NotNull(_channels)
                                   .Where(c => !c.IsAccelerometerChannel())
                                   .FirstOrDefault(c => c.Data != null && c.Active);
        }

        private void UpdateAxisLabelFont()
        {
            _font.Dispose();
            // Below 800 pixels of width the 10-pixel font is used, otherwise the 12-pixel one.
            int fontSize = Width < 800 ? XAxisLabelFontSizeSmall : XAxisLabelFontSizeLarge;
            _font = new Font(new FontFamily("Arial"), fontSize, FontStyle.Bold, GraphicsUnit.Pixel);
        }

        private RangeD GetMaxChannelRange()
        {
            // With no channels a unit range stands in so the wheel zoom has a limit to compare
            // against.
            if (_channels.Count == 0)
            {
                return new RangeD(0, 1);
            }
            // Picks the channel range with the greatest High; ZoomOnMouseWheel then uses its
            // Length.
            RangeD maxRange = _channels[0].Range;
            for (int index = 0; index < _channels.Count; index++)
            {
                RangeD range = _channels[index].Range;
                if (range.High > maxRange.High)
                {
                    maxRange = range;
                }
            }
            return maxRange;
        }

        private void DrawZoomBox(Graphics graphics)
        {
            // Drawn on every paint; after a reset the rectangle is zero-sized.
            graphics.FillRectangle(_dragBrush, SharedDrawFunctions.TransformZoomRectangle(_zoomRectangle));
            graphics.DrawRectangle(_regularPen, SharedDrawFunctions.TransformZoomRectangle(_zoomRectangle));
        }

        private void ZoomToRectangle(Rectangle rectangle)
        {
            if (m_bAllowZoom && rectangle.Width > 0 && rectangle.Height > 0)
            {
                var newRange = new RangeD(GetXAxisValue(rectangle.X, RangeX), GetXAxisValue(rectangle.X + rectangle.Width, RangeX));
                // Negative x values are clamped to 0, and the span is kept at least 1 Hz,
                // expressed in the display unit and centred on the selection.
                newRange.Low = newRange.Low > 0 ? newRange.Low : 0;
                double center = newRange.Length / 2 + newRange.Low;
                double minLength = FrequencyExtensions.ConvertFromHz(XAxisDisplayUnit, 1d);
                double halfMinLength = minLength / 2;
                var minRange = new RangeD(center - halfMinLength, center + halfMinLength);
                // A selection already exactly the minimum length leaves the zoom stack and all
                // ranges unchanged.
                if (newRange.Length == minRange.Length)
                {
                    return;
                }
                if (newRange.Length < minLength)
                {
                    newRange = minRange;
                }
                // A copy is pushed because RangeX is then replaced by a new object, while other
                // code changes the current instance in place.
                _zoomStack.Push(new RangeD(RangeX));
                RangeX = newRange;
                for (int index = 0; index < _channels.Count; index++)
                {
                    FftLineGraphChannel channel = _channels[index];
                    // Only active channels push a y range; UnZoomScreen skips channels with empty
                    // stacks, so inactive ones keep their range.
                    if (channel.Active)
                    {
                        double high = GetYAxisValue(rectangle.Y, channel.RangeY);
                        var yRange = new RangeD(GetYAxisValue(rectangle.Y + rectangle.Height, channel.RangeY), high);
                        double yCenter = yRange.Length / 2 + yRange.Low;
                        RangeD minYRange = CalculateAxisRange(channel, yCenter);
                        if (yRange.Length < minYRange.Length)
                        {
                            yRange = minYRange;
                        }
                        channel.PushRange(yRange);
                    }
                }
                _zoomIn = true;
                InvalidateAllSignalDrawCache();
            }
        }

        private void SetZoomCursor()
        {
            // Sets the cursor for the moment only; OnMouseMove also sets the control's Cursor
            // property.
            if (_zoomButtonClick)
            {
                Cursor.Current = VelbebexCursors.ZoomMarquee;
            }
        }

        private void CenterAndSizeGraph()
        {
            if (HorizontalRange != null)
            {
                // Shares the reference, so later in-place changes to RangeX also change
                // HorizontalRange.
                RangeX = HorizontalRange;
            }
        }

        private void DrawFrequencyMask(Graphics graphics)
        {
            if (FrequencyMask != null)
            {
                // The painter receives every channel, the x display unit and the visible x bounds,
                // and paints into the outer plot area.
                var painter = new FrequencyMaskPainter(FrequencyMask, _channels, XAxisDisplayUnit, RangeX.Low, RangeX.High);
                painter.Paint(graphics, _plotAreas.OuterPlotArea);
            }
        }

        private void ResetAccelDisplayRange()
        {
            // Reapplies the stored accelerometer range to the matching channels without changing
            // which axis any drag targets.
            bool origcurrentAxis = _currentAxisMic;
            _currentAxisMic = false;
            SetVerticalDisplay(_currentAccelerometerDisplayRange);
            _currentAxisMic = origcurrentAxis;
        }

        private void ResetMicDisplayRange()
        {
            bool origcurrentAxis = _currentAxisMic;
            _currentAxisMic = true;
            SetVerticalDisplay(_currentMicDisplayRange);
            _currentAxisMic = origcurrentAxis;
        }

        private void SetVerticalDisplay(RangeD range)
        {
            // Stores the range for the axis selected by _currentAxisMic.
            if (_currentAxisMic)
            {
                _currentMicDisplayRange = range;
            }
            else
            {
                _currentAccelerometerDisplayRange = range;
            }
            for (int index = 0; index < _channels.Count; index++)
            {
                FftLineGraphChannel channel = _channels[index];
                if (channel != null)
                {
                    // Every channel gets the shared instance for its axis, so all accelerometer
                    // channels always show the same y range, as do all other channels.
                    channel.RangeY = channel.IsAccelerometerChannel() ? _currentAccelerometerDisplayRange : _currentMicDisplayRange;
                }
            }
            InvalidateAllSignalDrawCache();
            Invalidate();
        }

        private void PositionPlusMinusBitmap()
        {
            // Two 16-pixel icons at the top right inside the plot, 2 pixels from its edge: the
            // zoom-in icon on the left and the zoom-out icon beside it.
            int x = (int)_plotAreas.InnerPlotArea.Right - 32 - 2;
            int y = (int)_plotAreas.InnerPlotArea.Y;
            _rotateRightIconBounds = new Rectangle(x, y, 16, 16);
            _rotateLeftIconBounds = new Rectangle(x + 16, y, 16, 16);
        }

        private void DrawButtonHighlight(Graphics graphics, Rectangle bounds, bool pressed)
        {
            if (bounds.Contains(PointToClient(Control.MousePosition)) || pressed)
            {
                // Hover alone gives the light fill. Pressed state, or a held left button, gives
                // the darker fill.
                pressed |= (Control.MouseButtons & MouseButtons.Left) != 0;
                using (Brush brush = new SolidBrush(pressed ? Color.FromArgb(153, 204, 255) : Color.FromArgb(194, 224, 255)))
                {
                    graphics.FillRectangle(brush, bounds);
                }
                graphics.DrawRectangle(SystemPens.Highlight, bounds);
            }
        }

        private void PlotPlusMinusBitmaps(Graphics graphics)
        {
            // The zoom-in icon stays highlighted while marquee mode is on.
            DrawButtonHighlight(graphics, _rotateRightIconBounds, _zoomButtonClick);
            DrawButtonHighlight(graphics, _rotateLeftIconBounds, false);
            graphics.DrawImage(_rotateLeft, _rotateLeftIconBounds);
            graphics.DrawImage(_rotateRight, _rotateRightIconBounds);
        }

        private void InitializeComponent()
        {
            FormatPageSizing();
            CalculateGraphWindow();
            SuspendLayout();
            ResumeLayout(false);
        }

        private void FrequencyMaskRemoveMenuItemClick(object sender, EventArgs e)
        {
            DiscardFrequencyMask();
        }

        private void FrequencyMaskShowMenuItemCheckedChanged(object sender, EventArgs e)
        {
            UpdateFrequencyMaskVisibility();
        }

        private void FrequencyMaskImportMenuItemClick(object sender, EventArgs e)
        {
            // The file name is cleared so each import starts without the previous selection.
            _openFileDialog.FileName = string.Empty;
            if (_openFileDialog.ShowDialog() == DialogResult.OK)
            {
                // The extension is checked again after the dialog, using the same rule as its
                // filter.
                if (string.Equals(Path.GetExtension(_openFileDialog.FileName), ".csv", StringComparison.OrdinalIgnoreCase))
                {
                    LoadFrequencyMaskFromFile(_openFileDialog.FileName);
                }
                else
                {
                    ShowFrequencyMaskImportDialogUnsupportedFileTypeALert();
                }
            }
        }

        private void LoadFrequencyMaskFromFile(string path)
        {
            try
            {
                // Opens the file read-only and lets other readers share it; I/O failures become an
                // error message instead of an exception.
                using (var fileStream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read))
                {
                    LoadFrequencyMaskFromStream(fileStream);
                }
            }
            catch (IOException)
            {
                ShowFrequencyMaskImportDialogErrorAlert(Resources.FftLineFileIoError);
            }
        }

        private void LoadFrequencyMaskFromStream(Stream stream)
        {
            try
            {
                // The mask is assigned before the units check. It therefore shows even when no
                // active channel uses its y units, and the user only gets an informational note.
                FrequencyMask = FrequencyMasks.FrequencyMask.ImportCsvData(stream);
                if (!_channels.ActiveChannelExistsUsingYUnits(FrequencyMask.YLimitValueUnits))
                {
                    ShowFrequencyMaskImportDialogInformationAlert(string.Format(Resources.FftLineGraphFrequencyMaskImportYLimitUnitsNotCurrentlyPresentOnGraph, FrequencyMask.YLimitValueUnits.Symbol));
                }
            }
            catch(FrequencyMaskImportException exc)
            {
                ShowFrequencyMaskImportDialogErrorAlert(exc.Message);
            }
            catch (IOException)
            {
                ShowFrequencyMaskImportDialogErrorAlert(Resources.FftLineFileIoError);
            }
        }

        private void UpdateFrequencyMaskDependentUi()
        {
            bool maskAvailable = FrequencyMask != null;
            // Remove, the separator and Show are available only while a mask exists, and Show
            // mirrors the mask's Visible flag.
            frequencyMaskRemoveMenuItem.Enabled = maskAvailable;
            frequencyMaskSeparator.Visible = maskAvailable;
            frequencyMaskShowMenuItem.Checked = maskAvailable && FrequencyMask.Visible;
            frequencyMaskShowMenuItem.Visible = maskAvailable;
        }

        private void UpdateFrequencyMaskVisibility()
        {
            if (FrequencyMask != null)
            {
                // Copies the check state onto the mask and repaints; the painter handles hidden
                // masks.
                FrequencyMask.Visible = frequencyMaskShowMenuItem.Checked;
            }
            Invalidate();
        }

        private void OnClickvRemoveAllWaveforms(object sender, EventArgs eventArgs)
        {
            RemoveWaveforms();
        }

        private void RemoveWaveforms()
        {
            // Clears the reference map first, so no channel is treated as a reference waveform any
            // more.
            _executeWaveforms.Clear();

            if (referenceWaveformsMenu != null)
            {
                // Reverse, remove only dynamically added buttons.
                for (int index = referenceWaveformsMenu.DropDownItems.Count - 1; index >= 0; index--)
                {
                    var button = referenceWaveformsMenu.DropDownItems[index] as ToolStripButton;
                    if (button != null && button.Tag is FftLineGraphChannel)
                    {
                        referenceWaveformsMenu.DropDownItems.RemoveAt(index);
                    }
                }

                // Remove items starting from index 4, since the 4 first being track 1 -4.
                for (int index = _channels.Count - 1; index >= 4; index--)
                {
                    _channels.RemoveAt(index);
                }

                // Reverse, remove only dynamically added seperator.
                for (int index = referenceWaveformsMenu.DropDownItems.Count - 1; index >= 0; index--)
                {
                    if (referenceWaveformsMenu.DropDownItems[index] is ToolStripSeparator)
                    {
                        referenceWaveformsMenu.DropDownItems.RemoveAt(index);
                    }
                }
                // Disables Remove all, which is item 1, once no references remain.
                referenceWaveformsMenu.DropDownItems[1].Enabled = false;
            }
            Invalidate();
        }

        private void OnClickToggleWaveform(object sender, EventArgs eventArgs)
        {
            var toggleButton = sender as ToolStripButton;
            var channel = toggleButton.Tag as FftLineGraphChannel;
            // The button's check state and the channel's Active flag flip together; inactive
            // channels are not painted or zoomed.
            toggleButton.Checked = channel.Active = !toggleButton.Checked;
            Invalidate();
        }

        private void RemoveOutdatedSignalLinePoints()
        {
            foreach (FftLineGraphChannel channel in _channels)
            {
                // Discards the cached points only for channels marked outdated.
                channel.ClearSignalLinePointsIfOutdated();
            }
        }

        private void ClearHarmonicMarkerPositions()
        {
            _harmonicPoints.Clear();
        }

        private void UpdateSignalFData(IEnumerable<FftLineGraphChannel> signalbands, SIUnitBase SelectedUnits)
        {
            // The input is a lazy filter over the map's keys, and the loop removes and adds keys.
            // The ToList snapshot is what lets the loop change the map while working through it.
            foreach (FftLineGraphChannel channel in signalbands.ToList())
            {
                var index = _channels.IndexOf(channel);
                var refData = _executeWaveforms[channel];
                refData.Unit = SelectedUnits;
                // A new channel object replaces the old one at the same index, keeping its colour,
                // name and active state.
                var newchannel = new FftLineGraphChannel(channel.Color, refData.Convert(), channel.Name, true)
                                     {YAxisUnits = SelectedUnits, Active = channel.Active};
                _channels[index] = newchannel;
                // The toggle button's tag must follow the new channel; otherwise clicks would
                // toggle the discarded one.
                foreach (var t in referenceWaveformsMenu.DropDownItems)
                {
                    var item = t as ToolStripButton;
                    if (item != null && item.Tag == channel)
                    {
                        item.Tag = newchannel;
                        break;
                    }
                }
                // Keys are channel objects, so the request is moved to the new channel.
                _executeWaveforms.Remove(channel);
                _executeWaveforms.Add(newchannel, refData);
            }
        }

        private bool IsMeasuredChannel(FftLineGraphChannel channel)
        {
            // A channel counts as measured when it has data and is not a reference waveform.
            return channel.Data != null && !_executeWaveforms.ContainsKey(channel);
        }

        #endregion

        /// <summary>
        /// Position and text of one x-axis label, collected first so DrawXAxisInformation can
        /// decide the spacing before drawing.
        /// </summary>
        private readonly struct TickLabel
        {
            public readonly Point Position;
            public readonly string Text;

            public TickLabel(Point position, string text)
            {
                Position = position;
                Text = text;
            }
        }

        /// <summary>
        /// InnerPlotArea is the drawing region. OuterPlotArea is one pixel larger to the left and
        /// top and serves as the border and mapping frame.
        /// </summary>
        private struct PlotAreas
        {
            public RectangleF InnerPlotArea;
            public RectangleF OuterPlotArea;
        }
    }
}
