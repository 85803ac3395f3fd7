/*
 * Stores samples as PointD pairs with explicit X values, in a growable array whose first
 * dataLength entries are the valid samples; the rest is spare capacity. The code takes X as
 * ascending: RangeX is read from the first and last valid points, and the ConvertX overloads find
 * X values by bisection. The Y extent is cached in min and max behind the updated flag. Setters
 * that replace or rescale data clear the flag, Update recomputes the extent, and the AddSample
 * methods widen a current cache in place. Draw, GetRangeY, GetY and ConvertToSignalD all build on
 * the index lookups.
 */
using System;
using System.IO;
using System.Drawing;  // Using System.Drawing.Graphics inside of the Draw() instance method to render to the screen.
using BrivaVik.Ranges;

namespace BrivaVik.Signals
{
    /// <summary>
    /// 
    /// Unfinished.
    /// 
    /// </summary>

    public class XYSignalD : XYSignal
    {
        /// <summary>
        /// Backing store for the samples. Each method that replaces it also assigns it to the base
        /// dataArray, so both fields refer to the same array.
        /// </summary>
        protected PointD[] data;
        /// <summary>
        /// Setting a negative value throws. Setting the current value does nothing and raises no
        /// event. Shrinking keeps the array as it is, while growing past capacity reallocates.
        /// </summary>
        public override int DataLength
        {
            get
            {
                return base.DataLength;
            }
            set
            {
                if (value < 0)
                {
                    throw new ArgumentOutOfRangeException("XYSignalD.DataLength");
                }
                if (dataLength != value)
                {
                    dataLength = value;
                    if (this.data == null || dataLength > this.data.Length)
                    {
                        // Grows with 71 spare slots, so later AddSample calls need no immediate
                        // reallocation; for example, setting 150 on a 100-slot array gives 221
                        // slots.
                        Array.Resize<PointD>(ref this.data, dataLength + 71);
                    }
                    OnChanged(this, new System.EventArgs());
                }
            }
        }
        /// <summary>
        /// Cached lowest and highest Y over the valid samples; these are only meaningful while
        /// updated is true.
        /// </summary>
        protected double min, max;
        public override BrivaVik.Ranges.RangeD RangeX
        {
            get
            {
                // An empty signal reports (0,0) instead of indexing data[-1].
                if (this.data == null || dataLength == 0)
                {
                    return new Ranges.RangeD(0, 0);
                }
                else
                {
                    // Relies on ascending X, so the span is taken from the first and last valid
                    // samples without a scan.
                    return new Ranges.RangeD(this.data[0].X, this.data[dataLength - 1].X);
                }
            }
        }
        public override BrivaVik.Ranges.RangeD RangeY
        {
            get
            {
                // Recomputes lazily, so a read after Data or Scale sees fresh extremes.
                if (!updated)
                {
                    Update();
                }
                return new Ranges.RangeD(min, max);
            }
        }
        public PointD[] Data
        {
            get
            {
                return data;
            }
            set
            {
                // Shares the caller's array without copying and leaves dataLength unchanged, so
                // the count of valid samples still comes from DataLength.
                this.dataArray = this.data = value;
                updated = false;
            }
        }
        public XYSignalD()
        {
        }
        public XYSignalD(XYSignalD s) : this(s, true)
        {
        }
        /// <summary>
        /// With copyData the array is cloned and the cached extremes are carried over. Without it
        /// no sample array is assigned and the cache is marked stale; cloneEmpty-style copies use
        /// this path to keep only the base settings.
        /// </summary>
        protected XYSignalD(XYSignalD s, bool copyData) : base(s)
        {
            if (copyData)
            {
                this.dataArray = this.data = (PointD[])s.data.Clone();
                this.max = s.max;
                this.min = s.min;
            }
            else
            {
                updated = false;
            }
        }
        public XYSignalD(int initialCapacity) : this()
        {
            // Capacity must be at least 1.
            if (initialCapacity < 1)
            {
                throw new ArgumentOutOfRangeException("XYSignal.XYSignal(initialCapacity)", "must be >= 0.");
            }
            // Only preallocates; dataLength stays at 0 until samples are added.
            this.dataArray = this.data = new PointD[initialCapacity];
        }
        public XYSignal Clone()
        {
            return (XYSignal)clone();
        }
        public XYSignal CloneEmpty()
        {
            return (XYSignal)cloneEmpty();
        }
        /// <summary>
        /// Seeds min and max from the first sample, then scans only the first dataLength entries.
        /// When data is null, updated stays false and the old values remain.
        /// </summary>
        public override void Update()
        {
            if (this.data != null)
            {
                this.min = this.max = this.data[0].Y;
                // The else-if is enough because, once seeded, a value cannot be both below min and
                // above max.
                for (int index = 0; index < dataLength; index++)
                {
                    if (this.data[index].Y < this.min)
                    {
                        this.min = this.data[index].Y;
                    }
                    else if (this.data[index].Y > this.max)
                    {
                        this.max = this.data[index].Y;
                    }
                }
                updated = true;
            }
        }
        /// <summary>
        /// Changes capacity only; dataLength is not adjusted, and dataArray is kept pointing at the
        /// new array.
        /// </summary>
        public override void Resize(int newSize)
        {
            Array.Resize<PointD>(ref this.data, newSize);
            this.dataArray = this.data;
        }
        public override BrivaVik.Ranges.RangeD GetRangeY(BrivaVik.Ranges.RangeD rangeX)
        {
            // Both bounds go through ConvertX(double), so each must lie within RangeX or an
            // exception is thrown. The Y range then comes from the samples between the two lower
            // bracketing indices.
            return ArrayTools.Range(data, ConvertX(rangeX.Low), ConvertX(rangeX.High)); 
        }
        public override BrivaVik.Ranges.RangeD GetRangeY(double start, double end)
        {
            return ArrayTools.Range(data, ConvertX(start), ConvertX(end));
        }
        /// <summary>
        /// Renders one pixel column at a time over the part of the canvas where the requested X
        /// range, the signal's X span and the clip rectangle overlap. Each column covers a
        /// half-pixel-centred window of X values. A column with no sample or one sample draws a
        /// segment towards the next sample. A denser column draws its Y extent (MINMAX) or mean
        /// (AVG). canvasYRange carries the previous column's pixel Y range, so consecutive segments
        /// join up.
        /// </summary>
        public override void Draw(System.Drawing.Graphics g, Rectangle canvas, BrivaVik.Ranges.RangeD rangeX, BrivaVik.Ranges.RangeD rangeY, Rectangle clip, System.Drawing.Pen pen, DrawingMethods method)
        {
            bool debug = false;
            System.Text.StringBuilder db = new System.Text.StringBuilder(95);
            if (this.data != null)
            {
                if (dataLength > 0)
                {
                    if (!updated)
                    {
                        this.Update();
                    }
                    // Nothing to draw when the requested X range and the signal's X span do not
                    // overlap.
                    if (!rangeX.Intersects(RangeX))
                    {
                        return;
                    }
                    BrivaVik.Ranges.RangeD rangeXRender = rangeX.Intersection(RangeX);
                    // Maps the overlapping X span linearly to pixel columns. For example, with
                    // canvas 0..100, rangeX 0..10 and signal X 2..5, columns 20..50 are used.
                    BrivaVik.Ranges.RangeI canvasXRender = new Ranges.RangeI((int)(canvas.Left + (rangeXRender.Low - rangeX.Low) / rangeX.Length * (canvas.Right - canvas.Left)), (int)(canvas.Left + (rangeXRender.High - rangeX.Low) / rangeX.Length * (canvas.Right - canvas.Left)));
                    BrivaVik.Ranges.RangeI clipX = new BrivaVik.Ranges.RangeI(clip.Left, clip.Right);
                    // Stops if the drawable columns lie entirely outside the clip rectangle;
                    // otherwise later loops only walk the shared columns.
                    if (!canvasXRender.Intersects(clipX))
                    {
                        return;
                    }
                    clipX = canvasXRender.Intersection(clipX);
                    // The scale is negative because screen Y grows downward. With Top 0, Bottom
                    // 200 and rangeY 0..10, yScale is -20 and yOff is 200, so Y=0 lands at pixel
                    // 200 and Y=10 at pixel 0.
                    double yScale = (double)(canvas.Top - canvas.Bottom) / (double)rangeY.Length;
                    double yOff = (double)canvas.Bottom - rangeY.Low * yScale;
                    // A zero-length rangeY makes the scale infinite or NaN, and drawing is
                    // refused.
                    if (double.IsNaN(yScale) || double.IsInfinity(yScale))
                    {
                        throw new BrivaVikException("XYSignalD.Draw() yScale is not number or infinity.");
                    }
                    if (double.IsNaN(yOff) || double.IsInfinity(yOff))
                    {
                        throw new BrivaVikException("XYSignalD.Draw() yOff is not number or infinity.");
                    }
                    // X units per pixel column; for example, 10 units over 100 pixels gives 0.1.
                    double degreesPerPixel = rangeX.Length / canvas.Width;
                    Ranges.RangeD sampleRange = new Ranges.RangeD();
                    Ranges.RangeI rangeI = new Ranges.RangeI(), canvasYRange = new Ranges.RangeI();
                    // Seeds canvasYRange with the pixel Y of the sample at the visible left edge,
                    // so the first column's segment has a starting point.
                    if (RangeX.Low < rangeX.Low)
                    {
                        int y = (int)(yOff + data[ConvertX(rangeX.Low)].Y * yScale);
                        canvasYRange = new Ranges.RangeI(y,y);                        
                    }
                    else
                    {
                        int y = (int)(yOff + data[ConvertX(RangeX.Low)].Y * yScale);
                        canvasYRange = new Ranges.RangeI(y, y);
                    }
                    // Sets the window edge half a pixel left of the first column. Each pass moves
                    // High to Low and advances by one pixel, so the windows tile without gaps.
                    // Example: Left 0, rangeX.Low 0, 0.1 per pixel and clipX.Low 20 start at 1.95,
                    // and column 20 covers 1.95..2.05.
                    sampleRange.High = rangeX.Low + ((double)(clipX.Low - 0.5 - (double)canvas.Left) * degreesPerPixel);
                    for (int x = clipX.Low; x <= clipX.High; x++)
                    {
                        if (debug) db.Append("\r\nx=" + x);
                        sampleRange.Low = sampleRange.High;
                        sampleRange.High = rangeX.Low + ((double)(x + 0.5 - (double)canvas.Left) * degreesPerPixel);
                        if (debug) db.Append("\r\nsampleRange=" + sampleRange);
                        // Columns whose window lies outside the signal's X span draw nothing.
                        if (this.RangeX.Intersects(sampleRange))
                        {
                            // Turns the window into sample indices; each end is the lower index of
                            // the pair that brackets it.
                            rangeI = ConvertX(RangeX.Intersection(sampleRange));
                            
                            if (debug) db.Append("\r\nrangeI=" + rangeI);
                            if (debug) db.Append("\r\nrangeI.Length=");
                            // An index span below 2 means the window holds at most one sample
                            // start.
                            if (rangeI.Length < 2)
                            {
                                // The single sample lies inside this column, so a one-pixel
                                // segment runs from its Y to the Y of rangeI.High.
                                if (rangeI.Length == 1 && sampleRange.Includes(data[rangeI.Low].X))
                                {
                                    if (debug) db.Append("  true\r\n");                                    
                                    int y = (int)(yOff + data[rangeI.Low].Y * yScale);
                                    int yy = (int)(yOff + data[rangeI.High].Y * yScale);
                                    canvasYRange.High = canvasYRange.Low = yy;
                                    if (debug) db.Append("  x=" + x + "  cy=" + y + " next = x" + (x + 1) + "  nextY=" + yy + "\r\n");
                                    g.DrawLine(pen, x, y, x + 1,yy);
                                }
                                else
                                {
                                    if (debug) db.Append("  false\r\n");
                                    // No sample starts in this column. The code reaches to the
                                    // next sample and moves the window edge to its X, so the next
                                    // window begins exactly there.
                                    rangeI.High += 1;
                                    sampleRange.High = data[rangeI.High].X;
                                    if (debug) db.Append("  rangeI=" + rangeI + "  sampleRange=" + sampleRange);
                                    if (debug) db.Append("  rangeI.Length=" + rangeI.Length + "\r\n");
                                    // Pixel column of that next sample. For example, with Left 0,
                                    // rangeX.Low 0 and 0.1 per pixel, a sample at X=3.27 maps to
                                    // column 32.
                                    int nextX = (int)((double)canvas.Left + (data[rangeI.High].X - rangeX.Low) / degreesPerPixel);
                                    int yy = (int)(yOff + data[rangeI.High].Y * yScale);
                                    int cy = canvasYRange.Limit(yy);
                                    canvasYRange.High = canvasYRange.Low = yy;
                                    if (nextX > x)
                                    {
                                        if (debug) db.Append("  x=" + x + "  cy=" + cy + " next = nextX" + nextX + "  nextY=" + yy + "\r\n");
                                        g.DrawLine(pen, x, cy, nextX, yy);
                                    }
                                    else
                                    {
                                        if (debug) db.Append("  x=" + x + "  cy=" + cy + " next = x" + (x + 1) + "  nextY=" + yy + "\r\n");
                                        g.DrawLine(pen, x, cy, x + 1, yy);
                                    }
                                    // Skips the columns the long segment already spans; the loop's
                                    // x++ then resumes at nextX.
                                    if (nextX > x)
                                    {
                                        x = nextX - 1;
                                    }
                                }  
                            }
                            else
                            {
                                if (debug) db.Append(rangeI.Length.ToString() + "\r\n");
                                // MINMAX turns the Y extent of the column's samples into a pixel
                                // span through yOff and yScale.
                                if (method == DrawingMethods.MINMAX)
                                {
                                    RangeI yRange = (RangeI)(yOff + ArrayTools.Range(data, rangeI.Low, rangeI.High) * yScale);
                                    // A flat column, whose samples share one pixel row, draws one
                                    // segment from the previous column's range.
                                    if (yRange.Length == 0)
                                    {
                                        int ty = yRange.Low;
                                        int cy = canvasYRange.Limit(ty);
                                        if (debug) db.Append("  x=" + x + "  cy=" + cy + " next = x" + (x + 1) + "  nextY=" + ty + "\r\n");
                                        g.DrawLine(pen, x, cy, x + 1, ty);
                                    }
                                    else
                                    {
                                        int yFrom, yTo;
                                        // When the new span does not touch the previous one, a
                                        // connector is drawn first so the trace has no vertical
                                        // gap. The bar at x+1 is always drawn.
                                        if (!yRange.Intersects(canvasYRange))
                                        {
                                            yFrom = canvasYRange.Limit(yRange.Low);
                                            yTo = yRange.Limit(yFrom);
                                            if (debug) db.Append("  x=" + x + "  cy=" + yFrom + " next = x" + (x + 1) + "  nextY=" + yTo + "\r\n");
                                            g.DrawLine(pen, x, yFrom, x + 1, yTo);                                            
                                        }
                                        yFrom = yRange.Low;
                                        yTo = yRange.High;
                                        if (debug) db.Append("  x=" + (x + 1) + "  cy=" + yFrom + " next = x" + (x + 1) + "  nextY=" + yTo + "\r\n");
                                        g.DrawLine(pen, x + 1, yFrom, x + 1, yTo);
                                    }
                                    // The whole span becomes the reference for joining the next
                                    // column.
                                    canvasYRange = yRange;
                                }
                                else if (method == DrawingMethods.AVG)
                                {
                                    // AVG draws one segment to the mean Y of the column's samples.
                                    int y = (int)(yOff + ArrayTools.Average(data, rangeI.Low, rangeI.High) * yScale);
                                    int cy = canvasYRange.Limit(y);
                                    canvasYRange.High = canvasYRange.Low = y;
                                    if (debug) db.Append("  x=" + x + "  cy=" + cy + " next = x" + (x + 1) + "  nextY=" + y + "\r\n");
                                    g.DrawLine(pen, x, cy, x + 1, y);
                                }
                                else
                                {
                                    throw new BrivaVikException("XYSignalD.Draw() unsupported DrawingMethod " + method.ToString());
                                }
                            }
                        }
                    }
                }
            }
        }
        public override void Invert()
        {
            throw new Exception("XYSignalD.Invert(): not implemented yet.");
        }
        public override void Stretch(double scale, double center)
        {
            throw new Exception("XYSignalD.Stretch(): not implemented yet.");
        }
        /// <summary>Multiplies the Y value of every point by scale.</summary>
        public override void Scale(double scale)
        {
            // Walks the whole array, including spare slots beyond dataLength, and marks the Y
            // cache stale.
            for (int i = 0; i < data.Length; i++) data[i].Y *= scale;
            updated = false;
        }
        public override void ExtendLeft(int numSamples, double value)
        {
            throw new Exception("XYSignalD.ExtendLeft(): not implemented yet.");
        }
        public override void ExtendRight(int numSamples, double value)
        {
            throw new Exception("XYSignalD.ExtendRight(): not implemented yet.");
        }
        public override void TruncateLeft(int numSamples)
        {
            throw new Exception("XYSignalD.TruncateLeft(): not implemented yet.");
        }
        public override void TruncateRight(int numSamples)
        {
            throw new Exception("XYSignalD.TruncateRight(): not implemented yet.");
        }

        // Add Sample

        public void AddSample(double x, double y)
        {
            // A missing or full array grows by 71 slots; for example, 71 used of 71 grows to 142.
            if (this.data == null || dataLength == this.data.Length)
            {
                this.ResizeData();
            }
            this.data[dataLength].X = x;
            this.data[dataLength].Y = y;
            dataLength++;
            // A current cache is widened in place, saving a full scan. A stale cache is left for
            // Update to rebuild.
            if (updated)
            {
                if (y < this.min)
                {
                    this.min = y;
                }
                else if (y > this.max)
                {
                    this.max = y;
                }
            }
            OnChanged(this, new System.EventArgs());
        }

        public void AddSample(PointD sample)
        {
            this.AddSample(sample.X, sample.Y);
        }

        // Add Samples

        public void AddSamples(double[] xs, double[] ys)
        {
            // The paired arrays must have equal length.
            if (xs.Length != ys.Length)
            {
                throw new ArgumentException("XYSignalD.AddSamples(double[] x, double[] y) x.Length != y.Length");
            }
            if (this.data == null || dataLength + xs.Length > this.data.Length)
            {
                // Grows by the incoming count plus 71. For example, with capacity 120 and 100
                // used, adding 50 gives 120 + 121 = 241 slots.
                this.ResizeData(xs.Length + 71);
            }
            for (int index = 0; index < xs.Length; index++)
            {
                this.data[index + dataLength].X = xs[index];
                this.data[index + dataLength].Y = ys[index];
            }
            dataLength += xs.Length;
            if (updated)
            {
                // Only the new ys can move the extremes, so their range is merged into the cache.
                BrivaVik.Ranges.RangeD otherMinMax = ArrayTools.Range(ys);
                if (otherMinMax.Low < this.min)
                {
                    this.min = otherMinMax.Low;
                }
                if (otherMinMax.High > this.max)
                {
                    this.max = otherMinMax.High;
                }
            }
            OnChanged(this, new System.EventArgs());
        }

        public void AddSamples(PointD[] samples)
        {
            // Uses the same growth rule as the parallel-array overload.
            if (this.data == null || dataLength + samples.Length > this.data.Length)
            {
                this.ResizeData(samples.Length + 71);
            }
            for (int index = 0; index < samples.Length; index++)
            {
                this.data[index + dataLength] = samples[index];
            }
            dataLength += samples.Length;
            if (updated)
            {
                for (int index = 0; index < samples.Length; index++)
                {
                    if (samples[index].Y < this.min)
                    {
                        this.min = samples[index].Y;
                    }
                    else if (samples[index].Y > this.max)
                    {
                        this.max = samples[index].Y;
                    }
                }
            }
            OnChanged(this, new System.EventArgs());
        }

        /// <summary>
        /// Interpolates linearly between the sample at or before x and the one after it. For
        /// samples (0,0) and (2,4), x=1 gives 0 + 1·4/2 = 2.
        /// </summary>
        public double GetY(double x)
        {
            if (RangeX.Excludes(x))
            {
                throw new ArgumentOutOfRangeException("XYSignalD.GetY()");
            }
            int index = ConvertX(x);
            // Only when the found index is the array's last slot is that sample's own Y returned
            // without interpolation.
            if (index == data.Length - 1)
            {
                return data[index].Y;
            }
            else
            {
                return data[index].Y + (x - data[index].X) * (data[index + 1].Y - data[index].Y) / (data[index + 1].X - data[index].X);
            }
        }

        // Convert To SignalD
        // Converting from a non-uniform to a uniform sampling rate involves interpolation, which introduces an error between the newly generated signal and the original signal.
        // To create a SignalD from the XYSignalD uses linear interpolation between the samples, using the scaleX as the samplingRate.

        public SignalD ConvertToSignalD( double samplingRate )
        {
            // The output starts at the first sample's X with step 1/samplingRate, and its length
            // is the X span times the rate, truncated. For example, span 0..1 at rate 10 gives 10
            // values.
            SignalD signalD = new SignalD();
            signalD.ScaleX = 1 / samplingRate;
            signalD.OffsetX = this.data[0].X;
            signalD.UnitX = this.UnitX;
            signalD.UnitY = this.UnitY;
            int length = (int)(this.RangeX.Length * samplingRate);
            if (length > 0)
            {
                signalD.Data = new double[length];
                int index0 = 0;
                double x;
                for (int index = 0; index < length; index++)
                {
                    x = signalD.ConvertX(index);
                    // index0 only moves forward because x grows with index, so the walk over the
                    // input happens once in total. It stops at the first pair whose upper X is not
                    // below x.
                    for (; data[index0 + 1].X < x; index0++) { }
                    signalD.Data[index] = data[index0].Y + (x - data[index0].X) * (data[index0 + 1].Y - data[index0].Y) / (data[index0 + 1].X - data[index0].X);
                }
            }
            return signalD;
        }

        protected override Signal clone()
        {
            throw new Exception("XYSignalD.clone(): not implemented yet.");
        }
        protected override Signal cloneEmpty()
        {
            throw new Exception("XYSignalF.cloneEmpty(): not implemented yet.");
        }
        protected override Signal cloneEmpty(int capacity)
        {
            throw new Exception("XYSignalF.cloneEmpty(): not implemented yet.");
        }
        protected override Signal resample(int numSamples)
        {
            throw new Exception("XYSignalD.resample(): not implemented yet.");
        }

        /// <summary>
        /// Default growth step, the same 71 used by DataLength and AddSamples.
        /// </summary>
        protected void ResizeData()
        {
            this.ResizeData(71);
        }
        /// <summary>
        /// Creates the array when it is missing, otherwise extends it by numToAdd. Either way
        /// dataArray is pointed at the result.
        /// </summary>
        protected void ResizeData(int numToAdd)
        {
            if (this.data == null)
            {
                this.data = new PointD[numToAdd];
            }
            else
            {
                Array.Resize<PointD>(ref this.data, this.data.Length + numToAdd);
            }
            this.dataArray = this.data;
        }
        /// <summary>
        /// X outside RangeX throws; otherwise the whole valid range is searched.
        /// </summary>
        public override int ConvertX(double x)
        {
            if (RangeX.Excludes(x))
            {
                throw new ArgumentOutOfRangeException("XYSignalD.ConvertX(double x)");
            }
            int xIndex;
            ConvertX(x, out xIndex, 0, dataLength - 1);
            return xIndex;
        }
        /// <summary>
        /// Bisection with the preconditions 0 ≤ start ≤ end &lt; dataLength and data[start].X ≤ x ≤
        /// data[end].X. It returns the lower index of the bracketing pair. With X 0,1,2,3 and
        /// x=2.5, the bracket narrows (0,3)→(1,3)→(2,3) and returns 2; x=3 also returns 2.
        /// </summary>
        public void ConvertX(double x, out int xOut, int start, int end)
        {
            if (start < 0 || start >= dataLength)
            {
                throw new ArgumentOutOfRangeException("XYSignalD.ConvertX()");
            }
            if (end < 0 || end >= dataLength)
            {
                throw new ArgumentOutOfRangeException("XYSignalD.ConvertX()");
            }
            if (end < start)
            {
                throw new ArgumentException("start = " + start + ", must be end = " + end + ".");
            }
            if (data[start].X > x)
            {
                throw new ArgumentOutOfRangeException("XYSignalD.ConvertX() x is not contained in the range.");
            }
            if (data[end].X < x)
            {
                throw new ArgumentOutOfRangeException("XYSignalD.ConvertX() x is not contained in the range.");
            }
            // A bracket of one step or less ends the search at its lower end.
            if (end - start <= 1)
            {
                xOut = start;
                return;
            }
            // middle stays inside the bracket, and both halves keep x between their end X values,
            // so the depth is about log2 of the span.
            int middle = (start + end) / 2;
            if (data[middle].X > x)
            {
                ConvertX(x, out xOut, start, middle);
                return;
            }
            ConvertX(x, out xOut, middle, end);
        }
        /// <summary>
        /// Bounds outside the signal's span are clamped to the first or last valid index. The
        /// search for the high bound starts at the found low index.
        /// </summary>
        protected RangeI ConvertX(BrivaVik.Ranges.RangeD x)
        {
            if (!RangeX.Intersects(x))
            { 
                throw new ArgumentOutOfRangeException("XYSignalD.ConvertX()");
            }
            RangeI xi = new BrivaVik.Ranges.RangeI();
            int xIndex;
            if (RangeX.Includes(x.Low))
            {
                ConvertX(x.Low, out xIndex, 0, dataLength - 1);
                xi.Low = xIndex;
            }
            else
            {
                xi.Low = 0;
            }
            if (RangeX.Includes(x.High))
            {
                ConvertX(x.High, out xIndex, xi.Low, dataLength - 1);
                xi.High = xIndex;
            }
            else
            {
                xi.High = dataLength - 1;
            }
            return xi;
        }

        /// <summary>
        /// Same as the RangeD overload but searches only inside the given index window, without
        /// clamping; both bounds must lie within it.
        /// </summary>
        private RangeI ConvertX(BrivaVik.Ranges.RangeD x, RangeI range)
        {
            if (!RangeX.Intersects(x))
            {
                throw new ArgumentOutOfRangeException("XYSignalD.ConvertX(BrivaVik.Ranges.RangeD x, RangeI range)");
            }
            RangeI xi = new RangeI();
            int xIndex;
            ConvertX(x.Low, out xIndex, range.Low, range.High);
            xi.Low = xIndex;
            ConvertX(x.High, out xIndex, xi.Low, range.High);
            xi.High = xIndex;
            return xi;
        }
        /// <summary>
        /// Index to X, with no check against dataLength.
        /// </summary>
        public override double ConvertX(int x)
        {
            return this.data[x].X;
        }
        protected RangeD ConvertX(RangeI x)
        {
            return new Ranges.RangeD(this.data[x.Low].X, this.data[x.High].X);
        }

        public override void Save(System.IO.BinaryWriter bw)
        {
            throw new Exception("XYSignalD.Save() not yet implemented.");
        }
    }
}
