/*
 * Draws a numeric axis as a lightweight control: it picks round tick values for its range, formats
 * them with the unit, measures and places each label, and paints the labels plus optional tick
 * marks. Size and range changes flow through OnResize or Range_Changed into CreateAL, which
 * measures text and calls a vertical or horizontal builder. Both builders get their values from
 * GetNumbers, whose single-entry cache sits in front of GetNumbers1, GetPossibleDivisors and
 * GetBasedOnDivisor. The resulting AxisLayout goes into displayAL, which OnPaint and Values read.
 * lastStateAL holds a layout used for the preferred width, and is reused when the size or range
 * matches it; new layouts raise ValuesChanged.
 */
namespace BrivaVik.Controls
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Drawing.Drawing2D;
    using System.Windows.Forms;

    using NorleFen.Formatting;

    using Converters;
    using Ranges;
    using SimpleControls;
    using Units;

    public class Axis : SimpleControl
    {
        #region Data members

        /// <summary>
        /// Client rectangle with padding
        /// </summary>
        private Rectangle workArea;

        /// <summary>
        /// Layout built by the vertical preferred-width query and reset by the Unit setter;
        /// OnResize reuses it when the work area has the size of its Bounds, and Range_Changed
        /// reuses it when its Range matches.
        /// </summary>
        private AxisLayout lastStateAL;
        /// <summary>
        /// Layout that OnPaint draws and Values reads; its TextBlockSize also serves CreateAL as
        /// the estimate of label size for the next horizontal layout.
        /// </summary>
        private AxisLayout displayAL;

        private bool _displayValuesWithoutUnitPrefix;
        private int getNumbersCallCount;
        private int getNumbersCallForOneRequestCount;
        /// <summary>
        /// Single-entry cache of the last GetNumbers request: the range, the maximum count and the
        /// tick values returned.
        /// </summary>
        private TickCache numbersInfo;

        protected ContentAlignment textAlign = ContentAlignment.TopCenter;
        protected Font font = new Font(FontFamily.GenericSansSerif, 13);
        /// <summary>
        /// Size of the sample text "Xg" plus one pixel each way, measured lazily by the first
        /// CreateAL; it stays Size.Empty until then, so the horizontal preferred height counts no
        /// text line before the first layout.
        /// </summary>
        protected Size baseSize = Size.Empty;

        
        protected RangeD range;
        protected UnitBase unit;
        protected AxisOrientation orientation;
        protected AxisDirection direction;
        /// <summary>
        /// Length in pixels of the tick marks; zero or less draws none.
        /// </summary>
        protected int markerLength;

        #endregion

        #region Properties

        public Font Font
        {
            get { return font; }
            set {
                if (font != value) {
                    font = value;
                    OnFontChanged(null);
                }
            }
        }

        public RangeD Range {
            get { return range; }
            set {
                if (value == null)
                    throw new ArgumentNullException("Range");
                // Copies the new bounds into the existing RangeD rather than replacing it, so the
                // instance whose Changed event the constructor subscribed stays the one in use;
                // null throws.
                range.Set(value.Low, value.High);
            }
        }

        public UnitBase Unit {
            get { return unit; }
            set {
                if (unit != value) {
                    unit = value;
                    // Width depends on label text, so a unit change drops the cached layout and
                    // reruns the resize layout.
                    lastStateAL = default(AxisLayout);
                    OnResize(null);
                    Parent.InvalidateLayout();
                    Invalidate();
                }
            }
        }

        public AxisOrientation Orientation {
            get { return orientation; }
            set { orientation = value; }
        }

        public AxisDirection Direction {
            get { return direction; }
            set { direction = value; }
        }
        
        public ContentAlignment TextAlign {
            get { return textAlign; }
            set {
                if (textAlign != value) {
                    textAlign = value;
                    Invalidate();
                }
            }
        }

        /// <summary>
        /// Tick values of the currently displayed labels in layout order; an empty array when no
        /// layout has labels yet.
        /// </summary>
        public double[] Values {
            get {
                TickLabel[] labels = displayAL.Labels;
                if (labels == null)
                    return new double[0];

                var values = new double[labels.Length];
                for (int i = 0; i < labels.Length; i++)
                    values[i] = labels[i].Value;

                return values;
            }
        }

        /// <summary>
        /// Vertical axes size their width to the labels: when the height differs from the cached
        /// layout's, a layout is rebuilt at the origin with the padded client size and the
        /// unexpanded range, and its widest label plus padding becomes the width; with no labels
        /// the current width is kept. Horizontal axes keep their width.
        /// </summary>
        protected override int PreferredClientWidth {
            get {
                if (orientation == AxisOrientation.Horizontal)
                    return Size.Width;
                else if (orientation == AxisOrientation.Vertical) {
                    if (lastStateAL.Bounds.Size.Height != Size.Height) {
                        Size clientSize = new Size(Size.Width - Padding.Horizontal, 
                                                   Size.Height - Padding.Vertical);
                        lastStateAL = CreateAL(
                                new Rectangle(new Point(0, 0), clientSize), range);
                    }
                    Size size = lastStateAL.TextBlockSize;
                    return size.Width != 0 ? size.Width + Padding.Horizontal : Size.Width;
                } else
                    throw new ArgumentException("Unknown axis orientation.");
            }
        }

        /// <summary>
        /// Horizontal axes need one text line (the "Xg" height) plus padding; vertical axes keep
        /// their height.
        /// </summary>
        protected override int PreferredClientHeight {
            get {
                if (orientation == AxisOrientation.Horizontal)
                    return baseSize.Height + Padding.Vertical;
                else if (orientation == AxisOrientation.Vertical)
                    return Size.Height;
                else
                    throw new ArgumentException("Unknown axis orientation.");
            }
        }

        public int MarkerLength {
            get { return markerLength; }
            set {
                // Changing the length asks the parent to redo layout for this control, because
                // GetPreferredSize adds the marker length to the height or width.
                if (markerLength != value) {
                    markerLength = value;
                    Parent.InvalidateLayout(this);
                    OnMarkerWidthChanged(null);
                }
            }
        }

        public bool UsePrefix
        {
            get;
            set;
        }

        public bool DisplayValuesWithoutUnitPrefix
        {
            get
            {
                return _displayValuesWithoutUnitPrefix;
            }

            set
            {
                // Toggling rebuilds displayAL at once from the whole client rectangle and the
                // current range, then requests relayout and repaint and raises ValuesChanged.
                if (value != _displayValuesWithoutUnitPrefix) {
                    _displayValuesWithoutUnitPrefix = value;
                    displayAL = CreateAL(this.ClientRectangle, range);
                    Parent.InvalidateLayout();
                    Invalidate();
                    OnValuesChanged(this, null);
                }
            }
        }


        #endregion

        #region Methods


        /// <summary>
        /// Starts with no padding, a 0 to 100 range whose Changed event drives relayout, and the SI
        /// unit.
        /// </summary>
        public Axis(ISimpleContainer parent) 
            : base(parent)
        {
            this.Padding = Padding.Empty;
            range = new RangeD(0, 100);
            range.Changed += Range_Changed;
            unit = StaticUnits.SIUnit;
        }

        /// <param name="area">Content area</param>
        private AxisLayout CreateAL(Rectangle area, RangeD r)
        {
            // Builds labels for a content area and value range: a Graphics is created for
            // measuring and disposed at the end, vertical label counts come from the font height
            // and horizontal ones from estimated label widths. The result carries the area, range,
            // labels and largest label size.
            Graphics graphics = this.CreateGraphics();
            // The field baseSize is measured once from "Xg" and cached; later calls reuse it.
            if (this.baseSize == Size.Empty)
            {
                var size = graphics.MeasureString("Xg", this.Font);
                this.baseSize = new Size((int)size.Width + 1, (int)size.Height + 1);
            }

            // This local baseSize shadows the field: it is the previous displayed layout's largest
            // label, falling back to the "Xg" size before any labels exist.
            Size baseSize = this.displayAL.TextBlockSize;
            if (baseSize.Width == 0 || baseSize.Height == 0)
            {
                baseSize = this.baseSize;
            }

            var resultAL = new AxisLayout(area, r);

            TickLabel[] resultArray = null;
            Size resultMaxSize = Size.Empty;
            int newLabelsCount = 0;
    
            if(this.orientation == AxisOrientation.Vertical)
            {
                resultArray = this.CreateALVertic(graphics, area.Size, r, this.GetMaxCountVertical(area.Height), out resultMaxSize);
            }
            else if (this.orientation == AxisOrientation.Horizontal)
            {
                // Each label slot is the estimated label width plus one "Xg" width of gap.
                // Example: width 400, previous labels 60 wide, gap 21 gives 400/81 ≈ 4.94, rounded
                // to 5.
                int maxHorCount = (int)Math.Round(area.Width / (float)(baseSize.Width + this.baseSize.Width));

                resultArray = this.CreateALHorizont(graphics, area, r, maxHorCount, out resultMaxSize);
                // The count is redone with the real widest label, and if fewer fit the labels are
                // rebuilt. Example: widest 90 gives 400/111 ≈ 3.6, rounded to 4, below 5, so a
                // second pass runs with 4.
                newLabelsCount = (int)Math.Round(area.Width / (float)(resultMaxSize.Width + this.baseSize.Width));

                if (newLabelsCount < maxHorCount)
                    resultArray = this.CreateALHorizont(graphics, area, r, newLabelsCount, out resultMaxSize);
            }
            graphics.Dispose();

            resultAL.Labels = resultArray;
            resultAL.TextBlockSize = resultMaxSize;

            return resultAL;
        }

        /// <summary>
        /// Horizontal: "Xg" width by one text line plus the marker length, plus padding. Vertical:
        /// the proposed height is kept and the width is the widest label for that height plus
        /// marker length, border and padding; labels are measured only when the content height
        /// holds at least one font line, otherwise their width counts as 0. Other orientations
        /// return the current size.
        /// </summary>
        public Size GetPreferredSize(Size proposedSize)
        {
            Size result = Size.Empty;
            if (orientation == AxisOrientation.Horizontal) {
                result = new Size(baseSize.Width + Padding.Horizontal,
                                  baseSize.Height + markerLength + Padding.Vertical);
            } else if(orientation == AxisOrientation.Vertical) {
                int maxMink = 0;
                int contHeight = proposedSize.Height - Border.Vertical - Padding.Vertical;
                if(contHeight >= Font.Height) {
                    Graphics temp = this.CreateGraphics();
                    maxMink = CalculateAxisWdth(temp, contHeight, range, GetMaxCountVertical(contHeight));
                    temp.Dispose();
                }
                result = new Size(maxMink + markerLength + Border.Horizontal + 
                                  Padding.Horizontal, proposedSize.Height);
            } else
                result = Size;
            return result;
        }

        /// <summary>
        /// Allows one label per two font heights. Example: content 300 px with a 15 px font gives
        /// round(300/30) = 10.
        /// </summary>
        protected int GetMaxCountVertical(int contentHeight)
        {
            return (int)Math.Round(contentHeight / (Font.Height * 2.0));
        }

        protected override void OnLocationChanged(EventArgs args)
        {
            // The work area is the client rectangle shrunk by the padding; OnPaint skips drawing
            // while either side is zero or less.
            workArea = new Rectangle(ClientRectangle.Left + Padding.Left, ClientRectangle.Top + Padding.Top,
                            ClientRectangle.Width - Padding.Horizontal, ClientRectangle.Height - Padding.Vertical);
            base.OnLocationChanged(args);
        }

        protected virtual void OnMarkerWidthChanged(EventArgs args)
        { }

        protected virtual void OnFontChanged(EventArgs args)
        { }

        protected virtual void OnAutoSizeChanged(EventArgs args)
        { }
        
        protected override void OnResize(EventArgs args)
        {
            this.workArea = new Rectangle(
                this.ClientRectangle.Left + this.Padding.Left,
                this.ClientRectangle.Top + this.Padding.Top,
                this.ClientRectangle.Width - this.Padding.Horizontal,
                this.ClientRectangle.Height - this.Padding.Vertical);

            // A cached layout of this exact size becomes the displayed one without recomputation;
            // the range is not compared on this path.
            if(this.workArea.Size == this.lastStateAL.Bounds.Size) {
                this.displayAL = this.lastStateAL;
                this.Invalidate();
                return;
            }

            //Расширение видимой области для "мертвых зон"
            double minklen = this.range.Length / 
                (this.orientation == AxisOrientation.Horizontal ? this.workArea.Width : this.workArea.Height);

            // minklen is the value covered by one pixel along the axis. Example: range 0..100 on a
            // 200 px work area gives 0.5, so ticks are picked from -0.5..100.5 and the end values
            // 0 and 100 fall strictly inside. The expanded range only chooses and places labels;
            // OnPaint places markers with the unexpanded range.
            var tempRangeExp = new RangeD(this.range.Low - minklen, this.range.High + minklen);

            this.displayAL = CreateAL(this.workArea, tempRangeExp);
            this.Invalidate();

            // ValuesChanged is raised only when a new layout was computed, not on the cached path.
            this.OnValuesChanged(this, null);
        }

        /// <summary>
        /// Estimates the width the labels of a vertical axis need, formatting values the same way
        /// CreateALVertic does without building labels. The running maximum is stored one pixel
        /// larger than the width that raised it; widths 30 then 31 leave 31, because 31 does not
        /// exceed the stored 31.
        /// </summary>
        private int CalculateAxisWdth(Graphics g, int contentHeight, RangeD r, int maxLabelCount)
        {
            int result = 0;

            double[] numbers = GetNumbers(r, maxLabelCount);

            if (numbers.Length != 0)
            {
                // All labels share one prefix chosen from the larger magnitude of the first and
                // last tick; ticks from -2000 to 5000 use the prefix for 5000.
                double maxAbsValue = Math.Max(Math.Abs(numbers[0]), Math.Abs(numbers[numbers.Length - 1]));
                SIPrefix prefix = null;
                if (this.unit != null)
                {
                    prefix = GetNumberPrefix(maxAbsValue);
                }

                for (int i = 0; i < numbers.Length; i++)
                {
                    string label;
                    // Formatting precedence: no unit gives the bare number;
                    // DisplayValuesWithoutUnitPrefix gives five significant figures plus the unit
                    // symbol; an SI unit with a prefix formats through that prefix; any other unit
                    // formats the value itself.
                    if (this.unit == null)
                    {
                        label = numbers[i].ToString();
                    }
                    else if (_displayValuesWithoutUnitPrefix)
                    {
                        label = NumericFormatting.FormatSignificantFigures(numbers[i], 5) + this.unit.Symbol;
                    }
                    else if(this.unit is SIUnitBase && prefix != null)
                    {
                        label = ((SIUnitBase)this.unit).ToString(numbers[i], prefix);
                    }
                    else
                    {
                        label = this.unit.ToString(numbers[i]);
                    }

                    SizeF size = g.MeasureString(label, this.Font);
                    int newWidth = (int)Math.Ceiling(size.Width);
                    if (newWidth > result)
                    {
                        result = newWidth + 1;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Builds labels for a vertical axis: values from GetNumbers, text by the same formatting
        /// rules as CalculateAxisWdth, each text measured and rounded up, then placed across by
        /// TextAlign and along the axis at its tick. maxSize ends as the largest label plus one
        /// pixel each way and becomes TextBlockSize.
        /// </summary>
        private TickLabel[] CreateALVertic(
            Graphics g,
            Size areaSize,
            RangeD visRange,
            int maxLabelCount,
            out Size maxSize)
        {
            double[] numbers = GetNumbers(visRange, maxLabelCount);

            var result = new TickLabel[numbers.Length];
            maxSize = new Size(0, 0);

            // No ticks gives an empty array and a zero size.
            if (numbers.Length == 0) {
                return result;
            }

            // Префикс вычисляется только для КРАЙНИХ чисел видимого диапазона.
            double maxAbsValue = Math.Max(Math.Abs(numbers[0]), Math.Abs(numbers[numbers.Length - 1]));

            SIPrefix prefix = null;
            if (this.unit != null)
            {
                prefix = this.GetNumberPrefix(maxAbsValue);
            }

            for (int i = 0; i < result.Length; i++) {
                result[i].Value = numbers[i];
                if (this.unit == null)
                {
                    result[i].Text = result[i].Value.ToString();
                }
                else if (this._displayValuesWithoutUnitPrefix)
                {
                    result[i].Text = NumericFormatting.FormatSignificantFigures(result[i].Value, 5) + this.unit.Symbol;
                }
                else if (this.unit is SIUnitBase && prefix != null)
                {
                    result[i].Text = ((SIUnitBase)this.unit).ToString(result[i].Value, prefix);
                }
                else
                {
                    result[i].Text = this.unit.ToString(result[i].Value);
                }

                SizeF size = g.MeasureString(result[i].Text, this.Font);
                result[i].TextSize = new Size((int)Math.Ceiling(size.Width), (int)Math.Ceiling(size.Height));

                if (result[i].TextSize.Width > maxSize.Width)
                {
                    maxSize.Width = result[i].TextSize.Width + 1;
                }

                if (result[i].TextSize.Height > maxSize.Height)
                {
                    maxSize.Height = result[i].TextSize.Height + 1;
                }

                // Offset across the area: left alignment 0, center half the spare width, right all
                // of it. Example: area 80, text 30 gives 25 centered and 50 right-aligned. An
                // alignment outside these nine leaves 0.
                if (textAlign == ContentAlignment.TopLeft 
                    || textAlign == ContentAlignment.MiddleLeft 
                    || textAlign == ContentAlignment.BottomLeft)
                {
                    result[i].OffsetX = 0;
                }
                else if (this.textAlign == ContentAlignment.TopCenter 
                    || this.textAlign == ContentAlignment.MiddleCenter 
                    || this.textAlign == ContentAlignment.BottomCenter)
                {
                    result[i].OffsetX = (areaSize.Width - result[i].TextSize.Width) / 2;
                }
                else if (this.textAlign == ContentAlignment.TopRight
                    || this.textAlign == ContentAlignment.MiddleRight 
                    || this.textAlign == ContentAlignment.BottomRight) 
                {
                    result[i].OffsetX = areaSize.Width - result[i].TextSize.Width;
                }

                // Tick position in pixels from the top: Normal puts High at the top, Inverted puts
                // Low there. Example: range 0..100 with Length 100, height 200, value 25, Normal:
                // (100-25)/100*200 = 150.
                float y = 0;
                if (this.direction == AxisDirection.Normal)
                {
                    y = (float)((visRange.High - result[i].Value) / visRange.Length * areaSize.Height);
                }
                else
                {
                    y = (float)((result[i].Value - visRange.Low) / visRange.Length * areaSize.Height);
                }

                // Top alignment puts the text above the tick, middle centers it on the tick and
                // bottom puts it below; with text 16 high and y 150 that gives 134, 142 and 150.
                if (this.textAlign == ContentAlignment.TopLeft || this.textAlign == ContentAlignment.TopCenter ||
                   this.textAlign == ContentAlignment.TopRight)
                {
                   result[i].OffsetY = (int)(y - result[i].TextSize.Height);
                }
                else if (this.textAlign == ContentAlignment.MiddleLeft || this.textAlign == ContentAlignment.MiddleCenter ||
                   this.textAlign == ContentAlignment.MiddleRight)
                {
                   result[i].OffsetY = (int)(y - result[i].TextSize.Height / 2);
                }
                else if (this.textAlign == ContentAlignment.BottomLeft || this.textAlign == ContentAlignment.BottomCenter ||
                   this.textAlign == ContentAlignment.BottomRight)
                {
                    result[i].OffsetY = (int)(y);
                }
            }

            // The first and last labels by index are pulled back inside the area: the first if it
            // spills past the bottom, the last if it starts above the top.
            if (result.Length > 0) {
                if (result[0].OffsetY + result[0].TextSize.Height > areaSize.Height)
                {
                    result[0].OffsetY = areaSize.Height - result[0].TextSize.Height;
                }

                if (result[result.Length - 1].OffsetY < 0)
                {
                    result[result.Length - 1].OffsetY = 0;
                }
            }

            return result;
        }

        /// <summary>
        /// With UsePrefix off every label uses SIPrefix.NoPrefix; otherwise SIUnit picks the prefix
        /// for the given magnitude.
        /// </summary>
        private SIPrefix GetNumberPrefix(double value)
        {
            return this.UsePrefix ? SIUnit.GetPrefix(value) : SIPrefix.NoPrefix;
        }

        /// <summary>
        /// Horizontal counterpart of CreateALVertic: each label is centered on its tick's x
        /// position and sits at the top of the area. Without a unit prefix the text is the value's
        /// plain ToString plus the symbol, not five significant figures. Sizes are truncated plus
        /// one pixel, and maxSize is their plain maximum.
        /// </summary>
        private TickLabel[] CreateALHorizont(Graphics g, Rectangle area, RangeD visRange, int maxLabelCount, out Size maxSize)
        {
            double[] numbers = GetNumbers(visRange, maxLabelCount);

            var result = new TickLabel[numbers.Length];
            maxSize = new Size(0, 0);
            if (numbers.Length == 0)
            {
                return result;
            }

            // Префикс вычисляется только для КРАЙНИХ чисел видимого диапазона.
            double maxAbsValue = Math.Max(Math.Abs(numbers[0]), Math.Abs(numbers[numbers.Length - 1]));

            SIPrefix prefix = null;
            if (this.unit != null)
            {
                prefix = GetNumberPrefix(maxAbsValue);
            }

            for (int i = 0; i < result.Length; i++) {
                result[i].Value = numbers[i];
                if (this.unit == null)
                {
                    result[i].Text = result[i].Value.ToString();
                }
                else if (_displayValuesWithoutUnitPrefix)
                {
                    result[i].Text = result[i].Value.ToString() + this.unit.Symbol;
                }
                else if(this.unit is SIUnitBase && prefix != null)
                {
                    result[i].Text = ((SIUnitBase)this.unit).ToString(result[i].Value, prefix);
                }
                else
                {
                    result[i].Text = this.unit.ToString(result[i].Value);
                }

                SizeF size = g.MeasureString(result[i].Text, this.Font);
                result[i].TextSize = new Size((int)size.Width + 1, (int)size.Height + 1);

                if (result[i].TextSize.Width > maxSize.Width)
                {
                    maxSize.Width = result[i].TextSize.Width;
                }

                if (result[i].TextSize.Height > maxSize.Height)
                {
                    maxSize.Height = result[i].TextSize.Height;
                }
    
                // Example: range 0..100, width 400, text 40 wide. Normal with value 50 gives
                // 50/100*400 - 20 = 180; Inverted measures from High, so value 75 gives
                // (100-75)/100*400 - 20 = 80.
                if (this.direction == AxisDirection.Normal)
                {
                    result[i].OffsetX = (int)((result[i].Value - visRange.Low) / visRange.Length * area.Width - result[i].TextSize.Width / 2);
                }
                else
                {
                    result[i].OffsetX = (int)((visRange.High - result[i].Value) / visRange.Length * area.Width - result[i].TextSize.Width / 2);
                }
                result[i].OffsetY = 0;
            }

            // Only the end labels are clamped: the first to start at or right of 0, the last to
            // end at or left of the area width.
            if (result.Length != 0)
            {
                if (result[0].OffsetX < 0)
                {
                    result[0].OffsetX = 0;
                }

                TickLabel last = result[result.Length - 1];
                if (last.OffsetX + last.TextSize.Width > area.Width)
                {
                    result[result.Length - 1].OffsetX = area.Width - last.TextSize.Width;
                }
            }

            return result;
        }

        /// <summary>
        /// Draws every label at its offset within the work area, then, when markerLength is
        /// positive, one tick mark per label: downward from the top edge on horizontal axes,
        /// leftward from the right edge on vertical ones. Nothing is drawn while the work area is
        /// empty or no layout has labels.
        /// </summary>
        protected override void OnPaint(PaintEventArgs args)
        {
            if (this.workArea.Width <= 0)
            {
                return;
            }

            if (this.workArea.Height <= 0)
            {
                return;
            }

            Graphics g = args.Graphics;

            var brush = new SolidBrush(this.ForeColor);
            var pen = new Pen(this.ForeColor);

            TickLabel[] labels = this.displayAL.Labels;
            if (labels == null)
            {
                return;
            }

            for (int i = 0; i < labels.Length; i++)
            {
                g.DrawString(labels[i].Text, this.Font, brush, this.workArea.X + labels[i].OffsetX, this.workArea.Y + labels[i].OffsetY);
            }

            if (this.markerLength <= 0)
            {
                return;
            }

            if (this.orientation == AxisOrientation.Horizontal)
            {
                for (int i = 0; i < labels.Length; i++)
                {
                    int x = 0;
                    if (this.direction == AxisDirection.Normal)
                    {
                        // Marker positions use the control's range rather than the
                        // one-pixel-expanded range from OnResize. Example: range 0..100, width
                        // 400, Normal, value 25 sits 100 px right of the work area's left edge.
                        x = this.workArea.X + (int)((labels[i].Value - range.Low) / range.Length * workArea.Width);
                    }
                    else
                    {
                        x = this.workArea.X + (int)((range.High - labels[i].Value) / range.Length * workArea.Width);
                    }

                    g.DrawLine(pen, x, this.workArea.Y, x, this.workArea.Y + this.markerLength);
                }
            }
            else if (this.orientation == AxisOrientation.Vertical)
            {
                for (int i = 0; i < labels.Length; i++)
                {
                    int y = 0;
                    if (this.direction == AxisDirection.Normal)
                    {
                        y = this.workArea.Y + (int)((this.range.High - labels[i].Value) / this.range.Length * this.workArea.Height);
                    }
                    else
                    {
                        y = this.workArea.Y + (int)((labels[i].Value - this.range.Low) / this.range.Length * this.workArea.Height);
                    }

                    g.DrawLine(pen, this.workArea.Right - this.markerLength, y, this.workArea.Right, y);
                }
            }
        }

        /// <summary>
        /// Counts below 1 give no ticks. A repeated request with an equal range and the same count
        /// returns the cached array itself, so callers share one array and must not change it.
        /// </summary>
        protected double[] GetNumbers(RangeD range, int maxCount)
        {
            if (maxCount < 1)
            {
                return new double[0];
            }

            if (this.numbersInfo.Range == range && this.numbersInfo.MaxCount == maxCount) {
                this.getNumbersCallForOneRequestCount++;
                return this.numbersInfo.Numbers;
            }

            this.getNumbersCallCount++;
            this.numbersInfo = new TickCache(range, maxCount, this.GetNumbers1(range, maxCount));
            return this.numbersInfo.Numbers;
        }

        /// <summary>
        /// Выбор оптимального шага для показа меток на оси.
        /// </summary>
        protected double[] GetNumbers1(RangeD range, int maxCount)
        {
            // Chooses tick values: candidate steps from GetPossibleDivisors are tried from the
            // smallest, each also doubled, until the multiples inside the range fit maxCount, and
            // the result is then fitted to the count. Example: range -0.5..100.5, maxCount 5,
            // steps 10 and 100: 10 gives 11 ticks, 20 gives 6, 100 gives 0 and 100, which fits;
            // the subdivision below then adds 50.
            if (maxCount < 1)
            {
                return new double[0];
            }

            // The CAD unit over exactly 0..90 or 0..360 takes its tick values from the unit
            // itself.
            if(unit == StaticUnits.CAD && range.Low == 0) {
                if(range.High == 90 || range.High == 360) {
                    return StaticUnits.CAD.GetNumbers(range, maxCount);
                }
            }

            // A zero-length range gets one tick at Low.
            if (range.Length == 0)
            {
                return new double[] { range.Low };
            }
            
            double[] divisors = GetPossibleDivisors(range, maxCount);
            double[] result = null;

            for (int i = 0; i < divisors.Length; i++)
            {
                double[] numbers = this.GetBasedOnDivisor(range, divisors[i]);
                // The largest step is not used when it yields one tick or none, so the previous,
                // denser result stays.
                if (i == divisors.Length - 1 && numbers.Length <= 1)
                {
                    break;
                }

                result = numbers;

                if (numbers.Length <= maxCount) 
                {
                    break;
                }

                numbers = this.GetBasedOnDivisor(range, divisors[i] * 2);
                result = numbers;
                
                if (numbers.Length <= maxCount) 
                {
                    break;
                }
            }

            // result stays null when there are no divisors, or when the only one yields one tick
            // or none.
            if (result == null) {
                return new double[0];
            }

            // An empty result becomes the midpoint when one label is allowed, otherwise both ends.
            // Example: 0..100 with maxCount 1 gives 50.
            if (result.Length == 0) {
                if (maxCount == 1)
                {
                    return new double[] { (range.Low + range.High) / 2.0 };
                }
                else
                {
                    return new double[] { range.Low, range.High };
                }
            } else if (result.Length == 1) {
                if (maxCount == 2)
                {
                    return new double[] { range.Low, range.High };
                }
                else
                {
                    return result;
                }
            } else if (result.Length > maxCount) {
                // Still too many: an even count is rebuilt from its first and last values by
                // halving; an odd count keeps values at even indices, (n-1)/2 of them, so 7 ticks
                // keep indices 0, 2 and 4.
                if (result.Length % 2 == 0)
                {
                    var numbers = new List<double>();
                    numbers.Add(result[0]);
                    numbers.Add(result[result.Length - 1]);

                    // Each pass adds the midpoint of every neighbour pair, plus a half step below
                    // the first and above the last value when the range includes them, then sorts;
                    // it stops once 2*count-1 reaches maxCount. Example: [0, 30] in 0..35 with
                    // maxCount 5 becomes [0, 15, 30].
                    while (maxCount > numbers.Count * 2 - 1) {
                        int count = numbers.Count - 1;

                        if (range.Includes(numbers[0] - (numbers[1] - numbers[0]) / 2.0))
                        {
                            numbers.Add(numbers[0] - (numbers[1] - numbers[0]) / 2.0);
                        }

                        // New values are appended after the originals, so indices 0 to count still
                        // address the values from before this pass.
                        for (int i = 0; i < count; i++)
                        {
                            numbers.Add((numbers[i] + numbers[i + 1]) / 2.0);
                        }

                        if (range.Includes(numbers[count] + (numbers[count] - numbers[count - 1]) / 2.0))
                        {
                            numbers.Add(numbers[count] + (numbers[count] - numbers[count - 1]) / 2.0);
                        }

                        numbers.Sort();
                    }
                    return numbers.ToArray();
                }
                else
                {
                    double[] oddNumbers = new double[(result.Length - 1) / 2];
                    for (int i = 0; i < oddNumbers.Length; i++)
                    {
                        oddNumbers[i] = result[i * 2];
                    }

                    return oddNumbers;
                }
            } 
            else if (maxCount > result.Length * 2 - 1)
            {
                var numbers = new List<double>();
                numbers.AddRange(result);

                while (maxCount > numbers.Count * 2 - 1) {
                    int count = numbers.Count - 1;
                    if (range.Includes(numbers[0] - (numbers[1] - numbers[0]) / 2.0))
                    {
                        numbers.Add(numbers[0] - (numbers[1] - numbers[0]) / 2.0);
                    }

                    for(int i = 0; i < count; i++)
                    {
                        numbers.Add((numbers[i] + numbers[i + 1]) / 2.0);
                    }

                    if (range.Includes(numbers[count] + (numbers[count] - numbers[count - 1]) / 2.0))
                    {
                        numbers.Add(numbers[count] + (numbers[count] - numbers[count - 1]) / 2.0);
                    }

                    numbers.Sort();
                }
                return numbers.ToArray();
            }

            return result;
        }

        /// <summary>
        /// Получение списка возможных шагов для вычисления подходящих значений на оси.
        /// </summary>
        /// <param name="visRange">Диапазон, который надо отобразить</param>
        /// <param name="maxCount">Максимально возможное количество переметок</param>
        private double[] GetPossibleDivisors(RangeD visRange, int maxCount)
        {
            // Candidate steps are powers of ten taken from the magnitudes of Low, High and five
            // times the length; a zero bound gives a step of 0. A NaN length or a count below 1
            // gives none.
            if (double.IsNaN(visRange.Length) || maxCount < 1)
            {
                return new double[0];
            }

            double unroundedLowDivider = 0.0;
            if (visRange.Low != 0)
            {
                unroundedLowDivider = Math.Pow(10.0, Math.Floor(Math.Log10(Math.Abs(visRange.Low))));
            }

            double unroundedHighDivider = 0.0;
            if (visRange.High != 0)
            {
                unroundedHighDivider = Math.Pow(10.0, Math.Floor(Math.Log10(Math.Abs(visRange.High))));
            }

            double unroundedLenDivider = 0.0;
            if (visRange.Length != 0) {
                // The length step is the power of ten at or below 5*Length; if it equals the High
                // or Low step it is divided by ten to give a finer candidate. Example: 0..100
                // gives 10^floor(log10 500) = 100, equal to High's 100, so 10.
                unroundedLenDivider = Math.Pow(10.0, Math.Floor(Math.Log10(500e-2 * visRange.Length)));
                if (unroundedLenDivider == unroundedHighDivider)
                {
                    unroundedLenDivider = unroundedHighDivider / 10.0;
                }
                else if (unroundedLenDivider == unroundedLowDivider)
                {
                    unroundedLenDivider = unroundedLowDivider / 10.0;
                }
            }

            var result = new System.Collections.Generic.List<double>();

            // The High step is kept unless the length step is 25*maxCount times it or more; the
            // Low step is added when the list is empty, or when it differs and passes the same
            // test, which a Low of 0 fails because the ratio is infinite or NaN.
            if (unroundedLenDivider / unroundedHighDivider < maxCount * 25.0)
            {
                result.Add(unroundedHighDivider);
            }

            if (result.Count == 0 || (unroundedLowDivider != result[0] && unroundedLenDivider / unroundedLowDivider < maxCount * 25.0))
            {
                result.Add(unroundedLowDivider);
            }

            // The length step is added unless it equals a step already listed.
            if (unroundedLenDivider != result[0])
            {
                if (result.Count == 1 || unroundedLenDivider != result[1])
                {
                    result.Add(unroundedLenDivider);
                }
            }

            if (result.Count > 1)
            {
                // List.Remove(0) drops the first zero step, which comes from a zero bound, when
                // other candidates exist; the sort leaves the steps ascending. Example: 0..100
                // ends as [10, 100].
                result.Remove(0);
            }

            result.Sort();
            return result.ToArray();
        }

        /// <summary>
        /// Lists in ascending order every multiple of divisor between floor(Low/divisor) and
        /// floor(High/divisor) that the range includes. Example: -0.5..100.5 with 20 tries -20
        /// through 100 and keeps 0, 20, ..., 100.
        /// </summary>
        private double[] GetBasedOnDivisor(RangeD r, double divisor)
        {
            var result = new System.Collections.Generic.List<double>();
            int start = (int)Math.Floor(r.Low / divisor);
            int end = (int)Math.Floor(r.High / divisor);
            for (int i = start; i <= end; i++) {
                double number = i * divisor;
                if (r.Includes(number))
                {
                    result.Add(i * divisor);
                }
            }

            return result.ToArray();
        }

        #endregion

        #region Nested stuff

        /// <summary>
        /// Normal makes values grow upward on vertical axes and rightward on horizontal ones;
        /// Inverted reverses both.
        /// </summary>
        public enum AxisDirection
        {
            Normal = 0,
            Inverted
        }

        /// <summary>
        /// RightPointing shares Vertical's value, so every comparison with Vertical also matches
        /// it.
        /// </summary>
        public enum AxisOrientation
        {
            Horizontal = 0,
            Vertical,
            // The name a caller uses for a value axis beside a bar graph.
            RightPointing = Vertical
        }

        #endregion

        #region Events

        protected virtual void OnValuesChanged(object sender, EventArgs args)
        {
            // Exceptions from subscribers are caught and discarded, so the layout code that raises
            // this event carries on; callers in this control pass null arguments.
            try
            {
                if (this.ValuesChanged != null)
                    this.ValuesChanged(sender, args);
            }
            catch (Exception)
            {
            }
        }

        public event EventHandler ValuesChanged;

        #endregion


        #region Handlers

        private void Range_Changed(object sender, EventArgs e)
        {
            // If the new range matches the one the cached lastStateAL was built for, that layout
            // is shown as is. Otherwise displayAL is rebuilt from the whole client rectangle and
            // the unexpanded range, followed by relayout, repaint and ValuesChanged.
            if(range == lastStateAL.Range) {
                displayAL = lastStateAL;

                Invalidate();
                return;
            }

            displayAL = CreateAL(this.ClientRectangle, range);

            // КОСТЫЛЬ
            Parent.InvalidateLayout();
            Invalidate();
            OnValuesChanged(this, null);
        }

        #endregion
    }
}
