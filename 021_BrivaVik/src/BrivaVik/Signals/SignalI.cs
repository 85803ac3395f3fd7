namespace BrivaVik.Signals
{
    using System;
    using System.Drawing;
    using System.IO;
    using System.Runtime.Serialization;
    using ICSharpCode.SharpZipLib.GZip;
    using BrivaVik.Ranges;

    /// <summary>
    /// Signal composed of 32-bit integer samples.
    /// </summary>
    [Serializable]
    public class SignalI : Signal1, ISerializable
    {
        #region Operators

        public static SignalI operator -(SignalI s)
        {
            var n = s.Clone();
            n.Invert();
            return n;
        }

        public static SignalI operator ~(SignalI s)
        {
            var n = s.Clone();
            n.Invert();
            return n;
        }

        public static SignalI operator +(SignalI s0, SignalI s1)
        {
            var n = s0.Clone();
            n.Add(s1);
            return n;
        }

        public static SignalI operator +(SignalI s, double offset)
        {
            var n = s.Clone();
            n.Add(offset);
            return n;
        }

        public static SignalI operator -(SignalI s0, SignalI s1)
        {
            var n = s0.Clone();
            n.Subtract(s1);
            return n;
        }

        public static SignalI operator &(SignalI s0, SignalI s1)
        {
            var n = s0.Clone();
            n.Concatenate(s1);
            return n;
        }

        public static SignalI operator *(SignalI s, double scale)
        {
            var n = s.Clone();
            n.Scale(scale);
            return n;
        }

        public static SignalI operator /(SignalI s, double scale)
        {
            var n = s.Clone();
            n.Scale(Numbers.GetDouble(2) / scale);
            return n;
        }

        /// <summary>
        /// Shift the Signal i unit(s).
        /// </summary>
        /// <param name="s">Signal to be shifted.</param>
        /// <param name="i">Number of units to shift.</param>
        public static SignalI operator >> (SignalI s, int i)
        {
            var n = s.Clone();
            n.Shift(i);
            return n;
        }

        /// <summary>
        /// Shift the Signal i unit(s).
        /// </summary>
        /// <param name="s">Signal to be shifted.</param>
        /// <param name="i">Number of unis to shift.</param>
        public static SignalI operator << (SignalI s, int i)
        {
            var n = s.Clone();
            n.Shift(-i);
            return n;
        }

        public static explicit operator SignalI(SignalSB s)
        {
            return Convert(s);
        }

        public static explicit operator SignalI(SignalB s)
        {
            return Convert(s);
        }

        public static explicit operator SignalI(SignalS s)
        {
            return Convert(s);
        }

        public static explicit operator SignalI(SignalUS s)
        {
            return Convert(s);
        }

        public static explicit operator SignalI(SignalF s)
        {
            return Convert(s);
        }

        public static explicit operator SignalI(SignalD s)
        {
            return Convert(s);
        }

        #endregion

        #region Public Methods

        public static SignalI Convert(Signal s)
        {
            if (s == null)
                return null;

            if (s is SignalSB)
                return new SignalI((SignalSB)s);

            if (s is SignalB)
                return new SignalI((SignalB)s);

            if (s is SignalS)
                return new SignalI((SignalS)s);

            if (s is SignalUS)
                return new SignalI((SignalUS)s);

            // A SignalI is returned as is rather than copied, so the result shares its samples
            // with the argument.
            if (s is SignalI)
                return (SignalI)s;

            if (s is SignalF)
                return new SignalI((SignalF)s);

            if (s is SignalD)
                return new SignalI((SignalD)s);

            throw new Exception(Strings.GetValue(5313) + s.GetType().Name + Strings.GetValue(5363) + typeof(SignalB).Name);
        }

        public static double Average(SignalI s)
        {
            // The average is taken over raw samples and then mapped to Y units, which gives the
            // same result as averaging converted values because the mapping is linear.
            return ArrayTools.Average(s.Data, 0, s.Data.Length - 1) * s.y.Scale + s.y.Offset;
        }

        public static double Average(SignalI s, RangeD range)
        {
            return ArrayTools.Average(s.Data, s.ConvertX(range.Low), s.ConvertX(range.High)) * s.y.Scale + s.y.Offset;
        }

        public static double Average(SignalI s, double start, double end)
        {
            return ArrayTools.Average(s.Data, s.ConvertX(start), s.ConvertX(end)) * s.y.Scale + s.y.Offset;
        }

        public static SignalI Concatenate(SignalI a, SignalI b)
        {
            return Concatenate(new[] { a, b });
        }

        public static SignalI Concatenate(SignalI[] l)
        {
            if (l == null)
                throw new ArgumentNullException(Strings.GetValue(5260));

            if (l.Length < 1)
                throw new ArgumentException(Strings.GetValue(5280), Strings.GetValue(5260));

            // A single-element array returns that element itself, not a copy, unlike longer arrays
            // whose first element is cloned.
            if (l.Length == 1)
                return l[0];

            SignalI n = l[0].Clone();

            for (int i = 1; i < l.Length; i++)
                n.Concatenate(l[i]);

            return n;
        }

        #endregion

        #region Protected fields

        /// <summary>
        /// Array the stores the signal's samples.
        /// </summary>
        protected int[] data;

        /// <summary>
        /// Sample with maximum value in the signal.
        /// </summary>
        protected int max = 0;

        /// <summary>
        /// Sample with minimum value in the signal.
        /// </summary>
        protected int min = 0;
        #endregion

        #region Constructors

        public SignalI()
            : base()
        {
        }

        public SignalI(int[] data)
            : this()
        {
            // The given array is used directly, not copied, so later changes to it are visible in
            // the signal.
            dataArray = this.data = data;
            updated = false;
        }

        public SignalI(SignalI s)
            : this(s, true)
        {
        }

        protected SignalI(SignalI s, bool copyData)
            : base(s)
        {
            if (copyData)
            {
                dataArray = data = (int[])s.data.Clone();
                max = s.max;
                min = s.min;
            }
            else
                updated = false;
        }

        public SignalI(SignalUS s)
            : base(s)
        {
            dataArray = data = new int[s.Data.Length];

            for (int i = 0; i < s.Data.Length; i++)
                data[i] = s.Data[i];

            updated = false;
        }

        public SignalI(SignalS s)
            : base(s)
        {
            dataArray = data = new int[s.Data.Length];

            for (int i = 0; i < s.Data.Length; i++)
                data[i] = s.Data[i];

            updated = false;
        }

        public SignalI(SignalB s)
            : base(s)
        {
            dataArray = data = new int[s.Data.Length];

            for (int i = 0; i < s.Data.Length; i++)
                data[i] = s.Data[i];

            updated = false;
        }

        public SignalI(SignalSB s)
            : base(s)
        {
            dataArray = data = new int[s.Data.Length];

            for (int i = 0; i < s.Data.Length; i++)
                data[i] = s.Data[i];

            updated = false;
        }

        public SignalI(SignalF s)
            : base(s)
        {
            // The float source is mapped to integers by choosing a Y scale from the largest
            // absolute value, so each raw sample is the source value divided by that scale.
            double m = Math.Max(Math.Abs(s.RangeY.High), Math.Abs(s.RangeY.Low));
            y.Offset = 0;
            // The Y scale is fixed here before the conversion loop, which divides by ScaleY and
            // therefore depends on this value.
            if (m > 0)
                y.Scale = m / Numbers.GetDouble(9);

            dataArray = data = new int[s.Data.Length];

            for (int i = 0; i < s.Data.Length; i++)
                data[i] = (int)(s.Data[i] / this.ScaleY);

            updated = false;
        }

        public SignalI(SignalD s)
            : base(s)
        {
            double m = Math.Max(Math.Abs(s.RangeY.High), Math.Abs(s.RangeY.Low));
            y.Offset = 0;
            if (m > 0)
                y.Scale = m / Numbers.GetDouble(9);

            dataArray = data = new int[s.Data.Length];

            for (int i = 0; i < s.Data.Length; i++)
                data[i] = (int)(s.Data[i] / this.ScaleY);

            updated = false;
        }

        /// <summary>
        /// Create a new Signal of the specified size.
        /// </summary>
        /// <param name="numSamples">
        /// Number of points in the new Signal.
        /// </param>
        public SignalI(int numSamples)
            : this()
        {
            dataArray = data = new int[numSamples];
        }

        /// <summary>
        /// Create a new Signal of the specified size and scaling factors.
        /// </summary>
        /// <param name="numSamples"> Number of points in the new Signal.</param>
        /// <param name="scaleX"> Scale factor for the Signal's X values.</param>
        /// <param name="scaleY"> Scale factor for the Signal's Y values.</param>
        public SignalI(int numSamples, double scaleX, double scaleY)
            : this(numSamples)
        {
            this.x.Scale = scaleX;
            this.y.Scale = scaleY;
        }

        public SignalI(int numPoints, RangeD RangeX, double scaleY)
            : this(numPoints)
        {
            x.Offset = RangeX.Low;
            // The X scale spreads the range over numPoints samples, e.g. a range of length 10 and
            // 100 points gives 0.1 per sample.
            x.Scale = RangeX.Length / numPoints;
            y.Scale = scaleY;
        }

        /// <summary>
        /// Create a new Signal with the specified size, scaling factors, and raw data.
        /// </summary>
        /// <param name="numSamples"> Number of points in the new Signal.</param>
        /// <param name="scaleX"> Scale factor for the Signal's X values.</param>
        /// <param name="scaleY"> Scale factor for the Signal's Y values.</param>
        /// <param name="data"> Raw data to initialize the new Signal.</param>
        public SignalI(int numSamples, double scaleX, double scaleY, int[] data)
            : this(numSamples)
        {
            x.Scale = scaleX;
            y.Scale = scaleY;

            // min and max start at the first sample but are not recomputed over the rest, and
            // updated is left as set by the base constructor.
            min = max = data[0];
            data.CopyTo(this.data, 0);
        }

        /// <summary>
        /// Initialize the current instance of the Signal from a BinaryReader.
        /// </summary>
        /// <param name="br">
        /// BinaryReader containing the information.
        /// </param>
        public SignalI(BinaryReader br)
            : this()
        {
            Load(br);
        }

        /// <summary>
        /// Initialize the current instance of the Signal as a subset of an existing one.
        /// </summary>
        /// <param name="s"> Source signal.</param>
        /// <param name="start">
        /// Index of the new Signal's first point from the source.
        /// </param>
        /// <param name="end">
        /// Index just past the new Signal's last point in the original (exclusive).
        /// </param>
        public SignalI(SignalI s, int start, int end)
            : this()
        {
            if (s == null)
                throw new ArgumentNullException(Strings.GetValue(5171));

            if (start < 0)
                throw new ArgumentOutOfRangeException(Strings.GetValue(5153), Strings.GetValue(5087));

            if (end > s.data.Length)
                throw new ArgumentOutOfRangeException(Strings.GetValue(5073), Strings.GetValue(5069));

            x.Offset = s.x.Offset;
            x.Scale = s.x.Scale;
            y.Offset = s.y.Offset;
            y.Scale = s.y.Scale;

            // The end index is exclusive here as well: start 2 and end 5 copy samples 2, 3 and 4.
            int arrayLength = end - start;
            dataArray = data = new int[arrayLength];
            Array.Copy(s.data, start, data, 0, arrayLength);
        }

        public SignalI(SignalI s, double start, double end)
            : this()
        {
            if (s == null)
                throw new ArgumentNullException(Strings.GetValue(5117));

            x.Offset = start;
            x.Scale = s.x.Scale;

            y.Offset = s.y.Offset;
            y.Scale = s.y.Scale;

            int s0 = (int)((start - s.x.Offset) / x.Scale);
            int s1 = (int)((end - s.x.Offset) / x.Scale);

            if (s0 < 0)
                throw new ArgumentOutOfRangeException(Strings.GetValue(5119));

            if (s1 > s.data.Length)
                throw new ArgumentOutOfRangeException(Strings.GetValue(5109));

            // The copy covers s0 up to but not including s1, so the new signal holds s1 - s0
            // samples.
            int arrayLength = s1 - s0;
            dataArray = data = new int[arrayLength];
            max = min = s.data[s0];
            int j = 0;

            try
            {
                for (int i = s0; i < s1; i++)
                {
                    data[j] = s.data[i];
                    max = Math.Max(max, data[j]);
                    min = Math.Min(min, data[j]);
                    j++;
                }
            }
            catch (IndexOutOfRangeException)
            { }
        }

        /// <summary>
        /// Initilizes a new instance of the SignalI class by using the specified serialization information and context.
        /// </summary>
        /// <param name="info">
        /// The data for serializing or deserializing the signal.
        /// </param>
        /// <param name="context">
        /// The source for this deserialization.
        /// </param>
        protected SignalI(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            dataArray = data = (int[])info.GetValue(Strings.GetValue(5105), typeof(int[]));
            max = info.GetInt32(Strings.GetValue(5102));
            min = info.GetInt32(Strings.GetValue(5098));
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Range of the Signal's Y values.
        /// </summary>
        public override RangeD RangeY
        {
            get
            {
                // min and max are only valid after Update; constructors and editing methods clear
                // updated so this recomputes them lazily.
                if (!updated)
                    Update();

                // With a negative Y scale the larger raw value maps to the lower Y value, so the
                // ends are swapped to keep Low below High.
                if (y.Scale > Numbers.GetDouble(0))
                    return new RangeD(ConvertY(min), ConvertY(max));
                else
                    return new RangeD(ConvertY(max), ConvertY(min));
            }
        }

        public int[] Data
        {
            set
            {
                if (value == null)
                    throw new ArgumentNullException();

                dataArray = data = value;
                updated = false;
            }

            get
            {
                return data;
            }
        }

        #endregion

        #region Public Methods

        new public SignalI Clone()
        {
            return (SignalI)this.clone();
        }

        public SignalI CloneEmpty()
        {
            return (SignalI)this.cloneEmpty();
        }

        /// <summary>
        /// Update any automatically computed values in the Signal.
        /// </summary>
        public override void Update()
        {
            if (data != null && data.Length > 0)
            {
                // On an empty or null array min and max keep their previous values but the signal
                // is still marked updated.
                min = max = data[0];

                for (int i = 1; i < data.Length; i++)
                {
                    max = Math.Max(max, data[i]);
                    min = Math.Min(min, data[i]);
                }
            }

            updated = true;
        }

        /// <summary>
        /// Change the Signal's size.
        /// </summary>
        /// <param name="newSize"> New size for the Signal.</param>
        public override void Resize(int newSize)
        {
            // UnwrapC runs before the resize so the array is changed only after it; dataArray is
            // then re-pointed because Array.Resize replaces the array object.
            UnwrapC();
            Array.Resize(ref data, newSize);
            dataArray = data;
        }

        /// <summary>
        /// Convertes a signal specificed in raw values into the equivelent in Y value.
        /// </summary>
        /// <param name="s"> Sample value from a Signal.</param>
        /// <returns> The equivelent value in Y units.</returns>
        public double ConvertY(int s)
        {
            return y.Offset + s * y.Scale;
        }

        /// <summary>
        /// Convertes a signal specificed in Y value into the equivelent in raw values.
        /// </summary>
        /// <param name="d"> Y value being wished for.</param>
        /// <returns> The equivelent value in raw units.</returns>
        public int ConvertY(double d)
        {
            // Values are rounded to the nearest raw integer, so the round trip through ConvertY
            // can lose up to half a Y scale unit.
            return (int)Math.Round((d - y.Offset) / y.Scale);
        }

        /// <summary>
        /// Convert a range in raw values to its equivalent in Y units.
        /// </summary>
        /// <param name="r"> Range to be converted.</param>
        /// <returns> Resulting range.</returns>
        public RangeD ConvertY(RangeI r)
        {
            return new RangeD(y.Offset + r.Low * y.Scale, y.Offset + r.High * y.Scale);
        }

        /// <summary>
        /// Convert a range in Y units to its equivalent in raw values.
        /// </summary>
        /// <param name="r"> Range to be converted.</param>
        /// <returns> Resulting range.</returns>
        public RangeI ConvertY(RangeD r)
        {
            return new RangeI((int)Math.Round((r.Low - y.Offset) / y.Scale), (int)Math.Round((r.High - y.Offset) / y.Scale));
        }

        public override RangeD GetRangeY(RangeD rangeX)
        {
            return (y.Offset + ArrayTools.Range(data, ConvertX(rangeX.Low), ConvertX(rangeX.High)) * y.Scale);
        }

        public override RangeD GetRangeY(double start, double end)
        {
            return (y.Offset + ArrayTools.Range(data, ConvertX(start), ConvertX(end)) * y.Scale);
        }

        /// <summary>
        /// Value of the signal at the given sample index.
        /// </summary>
        /// <param name="x">Index of the sample whose value in Y units is being sought.</param>
        public override double GetValue(int x)
        {
            return ConvertY(data[x]);
        }

        /// <summary>
        /// Draw the signal in the selected fragment of a surface.
        /// </summary>
        /// <param name="g"> Graphics device onto which the Signal will be drawn.</param>
        /// <param name="canvas"> Rectangle in which the Signal will be embedded. Pixels
        /// </param>
        /// <param name="rangeX"> X range to be plotted.</param>
        /// <param name="rangeY"> Y range to be plotted.</param>
        /// <param name="clip"> Clipping rectangle, for which no spurious drawing will be performed.</param>
        /// <param name="pen"> Pen with which signal will be drawn.</param>
        public override void Draw(Graphics g, Rectangle canvas, RangeD rangeX, RangeD rangeY, Rectangle clip, Pen pen, DrawingMethods method)
        {
            if (data == null)
                return;

            if (data.Length == 0)
                return;

            if (!updated)
                Update();

            if (!rangeX.Intersects(RangeX))
                return;

            RangeD rx = rangeX.Intersection(RangeX);
            RangeI i1 = new RangeI(ConvertX(rx.Low), ConvertX(rx.High)); 
            RangeI i2 = new RangeI((int)(canvas.Left + (rx.Low - rangeX.Low) / rangeX.Length * (canvas.Right - canvas.Left)), (int)(canvas.Left + (rx.High - rangeX.Low) / rangeX.Length * (canvas.Right - canvas.Left)));

            RangeI iClip = new RangeI(clip.Left, clip.Right);
            
            if (!i2.Intersects(iClip))
                return;
            else
                iClip = i2.Intersection(iClip);

            if (!rangeY.Intersects(RangeY))
                return;
            else
                rangeY.Intersection(RangeY);

            // Screen Y grows downward, so the slope is negative and rangeY.Low maps to
            // canvas.Bottom.
            double ySlope = (canvas.Top - canvas.Bottom) / rangeY.Length;
            double yDC = canvas.Bottom - rangeY.Low * ySlope;

            // The signal's own Y scale and offset are folded into the pixel transform so raw
            // samples can be mapped with one multiply and add.
            double scaleY = this.y.Scale * ySlope;
            double offsetY = yDC + this.y.Offset * ySlope;

            if (Double.IsNaN(scaleY) || Double.IsInfinity(scaleY))
                throw new BrivaVikException(Strings.GetValue(5094));

            if (Double.IsNaN(offsetY) || Double.IsInfinity(offsetY))
                throw new BrivaVikException(Strings.GetValue(5001));

            // When there are more samples than pixels each column summarises jump samples;
            // otherwise every sample is joined by a line.
            if (Data.Length > canvas.Width)
            {
                // jump is samples per pixel, e.g. 1000 samples on a 250 pixel canvas gives 4.
                float jump = (float)(rangeX.Length / x.Scale / canvas.Width);
                // first is the fractional sample index at the left edge of the canvas.
                float first = (float)((rangeX.Low - x.Offset) / x.Scale);

                if (method == DrawingMethods.Fill)
                {
                    RangeD yr;
                    int y0;
                    int y1;

                    int c0;
                    int c1 = Math.Min(Math.Max(0, (int)(first + Math.Max(0, iClip.Low - canvas.Left) * jump)), data.Length - 1);

                    for (int i = Math.Max(0, iClip.Low - canvas.Left); i <= iClip.High - canvas.Left; i++)
                    {
                        // Each column spans from the previous column's end index to its own, so
                        // adjacent columns share their boundary sample.
                        c0 = c1;
                        c1 = Math.Min(Math.Max(0, (int)(first + (i + 1) * jump)), data.Length - 1);
                        
                        yr = offsetY + ArrayTools.Range(data, c0, c1) * scaleY;
                        y0 = (int)yr.Low;
                        y1 = (int)yr.High;

                        // A span of 0 or 1 pixel is drawn as a short horizontal stroke so flat
                        // stretches remain visible.
                        if ((y1 - y0) < 2 && (y1 - y0) > -1) 
                            g.DrawLine(Pens.Black, canvas.Left + i, y0, canvas.Left + i + 1, y0);
                        else
                            g.DrawLine(Pens.Black, canvas.Left + i, y0, canvas.Left + i, y1);                   
                    }
                }
                else if (method == DrawingMethods.Segment)
                {
                    int c0;
                    int c1 = Math.Min(Math.Max(0, (int)(first + jump / Numbers.GetSingle(4))), data.Length - 1);
                    int y1 = (int)(offsetY + ArrayTools.Average(data, Math.Min(Math.Max(0, (int)first), c1), c1) * scaleY);
                    int y0;

                    for (int i = 1; i <= canvas.Width; i++)
                    {

                        c0 = Math.Min(c1, data.Length - 1);
                        c1 = Math.Min(Math.Max(0, (int)(first + (i + Numbers.GetSingle(12)) * jump)), data.Length - 1);

                        y0 = y1;
                        y1 = (int)(offsetY + ArrayTools.Average(data, c0, c1) * scaleY);
                        g.DrawLine(Pens.Black, canvas.Left + i - 1, y0, canvas.Left + i, y1);                   
                    }                    
                }
                else
                    throw new BrivaVikException(Strings.GetValue(5037));
            }
            else
            {
                double scaleXPrime = canvas.Width / rangeX.Length;
                float s1 = (float)(scaleXPrime * this.x.Scale);

                int c0 = canvas.Left + (int)Math.Round((ConvertX(i1.Low) - rangeX.Low) * scaleXPrime);

                // One sample before the visible range is included when the trace does not start at
                // the canvas edge, so the first segment enters from the left.
                if ((c0 > canvas.Left) && (i1.Low > 0))
                {
                    i1.Low--;
                    c0 = canvas.Left + (int)Math.Round((ConvertX(i1.Low) - rangeX.Low) * scaleXPrime);
                }

                // One sample past the visible range is added, capped at the last index, so the
                // last segment reaches the right edge.
                i1.High = Math.Min(data.Length - 1, i1.High + 1);

                int x1 = c0;
                int y0 = (int)(offsetY + data[i1.Low] * scaleY);

                for (int i = 1; i < i1.Length + 1; i++)
                {
                    int x0 = x1;
                    x1 = c0 + (int)(i * s1);

                    int y1 = y0;
                    y0 = (int)(offsetY + data[i1.Low + i] * scaleY);
                    g.DrawLine(pen, x0, y1, x1, y0);                    
                }
            }
        }

        /// <summary>
        /// Invert the signal's values.
        /// </summary>
        public override void Invert()
        {
            // Negating swaps the extremes: the new max is minus the old min and the new min is
            // minus the old max.
            int t = max;
            max = -min;
            min = -t;

            ArrayTools.InvertI(data);
        }

        /// <summary>
        /// Join the side of a signal with another.
        /// </summary>
        /// <param name="s"> Signal to be inserted.</param>
        public void Concatenate(SignalI s)
        {
            // Joined signals must share X scale and Y offset and scale, because samples are
            // appended raw without rescaling.
            if (s.x.Scale != x.Scale)
                throw new ArgumentException(Strings.GetValue(4840), Strings.GetValue(4747));

            if (s.y.Offset != y.Offset)
                throw new ArgumentException(Strings.GetValue(4796), Strings.GetValue(4696));

            if (s.y.Scale != y.Scale)
                throw new ArgumentException(Strings.GetValue(4690), Strings.GetValue(4717));

            if (s.Data == null || s.Data.Length == 0)
                return;

            // Only the data array grows; the X offset is kept, so the appended samples follow
            // directly after the existing ones.
            int oldSize = data.Length;
            Array.Resize(ref data, data.Length + s.data.Length);
            dataArray = data;
            Array.Copy(s.data, 0, data, oldSize, s.data.Length);

            updated = false;
        }

        /// <summary>
        /// Sum another signal to this one, sample by sample.
        /// </summary>
        /// <param name="s"> Signal to be added.</param>
        public void Add(SignalI s)
        {
            if (s.y.Offset != y.Offset)
                throw new ArgumentException(Strings.GetValue(4796), Strings.GetValue(4696));

            if (s.y.Scale != y.Scale)
                throw new ArgumentException(Strings.GetValue(4690), Strings.GetValue(4717));

            ArrayTools.AddI(data, s.data);
            y.Offset += s.y.Offset;
            updated = false;
        }

        /// <summary>
        /// Subtract another signal to this one, sample by sample.
        /// </summary>
        /// <param name="s"> Signal to be subtracted.</param>
        public void Subtract(SignalI s)
        {
            if (s.y.Offset != y.Offset)
                throw new ArgumentException(Strings.GetValue(4796), Strings.GetValue(4696));

            if (s.y.Scale != y.Scale)
                throw new ArgumentException(Strings.GetValue(4690), Strings.GetValue(4717));

            ArrayTools.SubtractI(data, s.data);
            y.Offset -= s.y.Offset;
            updated = false;
        }

        public override void Scale(double scale)
        {
            // Scaling changes only the Y scale factor; raw samples are untouched, so the cost does
            // not depend on signal length.
            y.Scale *= scale;
        }

        public override void Stretch(double scale, double center)
        {
            throw new NotImplementedException();
        }

        public SignalI Resample(int newNs)
        {
            if (newNs < 0)
                throw new ArgumentOutOfRangeException();

            SignalI s = new SignalI(newNs, x.Scale * data.Length / newNs, y.Scale);
            s.x.Offset = x.Offset;
            s.y.Offset = y.Offset;

            if (newNs != data.Length)
            {
                if (newNs < data.Length)
                {
                    // When shrinking, jump is source samples per output sample, and each output is
                    // an average over a window around i times jump.
                    float jump = (float)data.Length / (float)newNs;

                    s.data[0] = ArrayTools.Average(data, 0, (int)(jump / Numbers.GetSingle(4)));
                    s.min = s.max = s.data[0];

                    for (int i = 1; i < newNs; i++)
                        s.data[i] = ArrayTools.Average(data, (int)((i - Numbers.GetSingle(12)) * jump), (int)((i + Numbers.GetSingle(12)) * jump));
                }
                else
                {
                    // When growing, s0 is output samples per source interval, and values between
                    // neighbouring source samples are filled by linear interpolation.
                    float s0 = (float)newNs / (float)(data.Length - 1);

                    int i1;
                    int i0 = 0;

                    for (int i = 0; i < data.Length - 1; i++)
                    {
                        i1 = i0;
                        i0 = (int)(s0 * (i + 1));

                        for (int j = i1; j <= i0 && j < newNs; j++)
                            s.data[j] = (int)(data[i] + (data[i + 1] - data[i]) * (j - i1) / s0);
                    }
                }
            }
            else
                data.CopyTo(s.data, 0);

            return s;
        }

        /// <summary>
        /// Enlarge the signal to the left.
        /// </summary>
        /// <param name="numSamples"> Number of samples by which to enlarge the signal.</param>
        public override void ExtendLeft(int numSamples, double value)
        {
            ExtendLeft(numSamples, ConvertY(value));
        }

        public void ExtendLeft(int numSamples, int value)
        {
            if (data == null)
            {
                data = new int[numSamples];

                if (value != 0)
                    ArrayTools.SetValue(data, value);
            }
            else
                ArrayTools.ExtendLeft(ref data, numSamples, value);

            dataArray = data;
            // Extending on the left moves the X offset back by the added length, so existing
            // samples keep their X positions.
            x.Offset -= numSamples * x.Scale;
            updated = false;
        }

        public override void ExtendRight(int numSamples, double value)
        {
            ExtendRight(numSamples, ConvertY(value));
        }

        public void ExtendRight(int numSamples, int value)
        {
            if (data == null)
            {
                data = new int[numSamples];

                if (value != 0)
                    ArrayTools.SetValue(data, value);
            }
            else
                ArrayTools.ExtendRight(ref data, numSamples, value);

            dataArray = data;
            updated = false;
        }

        /// <summary>
        /// Cut samples from the beginning of the signal.
        /// </summary>
        /// <param name="numSamples"> Number of points that need to be removed.</param>
        public override void TruncateLeft(int numSamples)
        {
            ArrayTools.TruncateLeft<int>(ref data, numSamples);
            dataArray = data;
            // Truncating on the left moves the X offset forward by the removed length for the same
            // reason.
            x.Offset += numSamples * x.Scale;
            updated = false;
        }

        /// <summary>
        /// Cut samples from the end of the signal.
        /// </summary>
        /// <param name="numSamples"> Number of points that need to be removed.</param>
        public override void TruncateRight(int numSamples)
        {
            ArrayTools.TruncateRight<int>(ref data, numSamples);
            dataArray = data;
            updated = false;
        }

        #endregion

        #region Non-Public Methods

        /// <summary>
        /// Makes a copy of the Signal.
        /// </summary>
        /// <returns> A new Signal identical to the current one.</returns>
        protected override Signal clone()
        {
            return new SignalI(this, true);
        }

        /// <summary>
        /// Makes a copy of the Signal without the raw data, but with it's derived statistics (if any).
        /// </summary>
        /// <returns> A new Signal without raw data, but with it's derived statistics (if any).</returns>
        protected override Signal cloneEmpty()
        {
            // The copy keeps scaling from the base constructor but no samples, and is marked not
            // updated so min and max are recomputed later.
            return new SignalI(this, false);
        }


        protected override Signal cloneEmpty(int capacity)
        {
            // Data is replaced through the property, which also resets the updated flag.
            return new SignalI(this, false) { Data = new int[capacity] };
        }

        /// <summary>
        /// Resamples the samples in the Signal.
        /// </summary>
        /// <param name="numSamples">Number of samples for the new Signal.</param>
        /// <returns>Resamples Signal derived from the original one.</returns>
        protected override Signal resample(int numSamples)
        {
            return Resample(numSamples);
        }
        #endregion

        #region Streaming

        public override void Save(BinaryWriter bw)
        {
            bool useCompression = true;
            save_1_0(bw, useCompression);
        }

        /// <summary>
        /// Save signal using raw data with no timestamps.
        /// </summary>
        /// <param name="bw">
        /// The data for serializing or deserializing the signal.
        /// </param>
        /// <param name="useCompression">
        /// Use compression in data arrays.
        /// </param>
        protected void save_1_0(BinaryWriter bw, bool useCompression)
        {
            bw.Write(Strings.GetValue(4710));
            bw.Write((byte)1);//major version
            bw.Write((byte)0); //minor numversion
            SaveData(bw);
            // The sample count is written before the compression flag; LoadVersion1 reads the
            // count first and only reads the flag when the count is above zero, so the two methods
            // must keep this order.

            if (data != null && data.Length > 0)
            {
                bw.Write(data.Length);
                bw.Write(useCompression);

                if (useCompression)
                {
                    using (MemoryStream arrayMS = new MemoryStream())
                    {
                        using (GZipOutputStream gzo = new GZipOutputStream(arrayMS) { IsStreamOwner = false })
                        {
                            using (BinaryWriter bwz = new BinaryWriter(gzo))
                            {
                                for (int i = 0; i < data.Length; i++)
                                    bwz.Write(data[i]);
                            }

                            // The gzip writer is disposed before this point so its trailer is
                            // flushed into arrayMS; reading the length earlier would record a
                            // truncated block. IsStreamOwner = false keeps arrayMS open for this
                            // read.
                            bw.Write((int)arrayMS.Length);
                            arrayMS.WriteTo(bw.BaseStream);
                        }
                    }
                }
                else
                {
                    for (int i = 0; i < data.Length; i++)
                        bw.Write(data[i]);
                }
            }
            else
                bw.Write(0);
        }

        public void Load(BinaryReader br)
        {
            if (br.ReadString() != Strings.GetValue(4638))
                throw new Exception(Strings.GetValue(4630) + GetType() + Strings.GetValue(4614));

            byte majorVersion = br.ReadByte();
            byte minorVersion = br.ReadByte();

            // Only major version 1 is understood; the minor version is passed on but the shown
            // reader does not branch on it.
            if (majorVersion == 1)
            {
                LoadVersion1(br, minorVersion);
            }
            else
                throw new Exception(Strings.GetValue(4630) + GetType().Name + Strings.GetValue(4614));
        }

        protected void LoadVersion1(BinaryReader br, byte minorVer)
        {
            try
            {
                LoadData(br);

                int arraySize = 0;
                arraySize = br.ReadInt32();

                // A zero count means no flag or payload follows, and data is left as it was before
                // loading.
                if (arraySize > 0)
                {
                    bool compressed = br.ReadBoolean();
                    dataArray = data = new int[arraySize];

                    if (compressed)
                    {
                        // The block length written by save_1_0 sizes this buffer; the inflated
                        // stream is then read for exactly arraySize integers.
                        byte[] buffer = new byte[br.ReadInt32()];
                        br.BaseStream.Read(buffer, 0, buffer.Length);

                        // The compressed block is read back from this buffer, so the length
                        // written ahead of it must match the gzip bytes exactly or the next field
                        // in the stream is misaligned.
                        using (BinaryReader bwz = new BinaryReader(new GZipInputStream(new MemoryStream(buffer))))
                        {
                            for (int i = 0; i < arraySize; i++)
                                data[i] = bwz.ReadInt32();
                        }

                        buffer = null;
                    }
                    else
                    {
                        int s = 0;

                        while (s < arraySize)
                        {
                            data[s] = br.ReadInt32();
                            s++;
                        }
                    }
                }
            }
            catch (Exception)
            {
                throw new Exception(Strings.GetValue(4667) + GetType() + Strings.GetValue(4651));
            }
        }

        void ISerializable.GetObjectData(SerializationInfo a, StreamingContext b)
        {
            this.GetObjectData(a, b);
            a.AddValue(Strings.GetValue(4568), data);
            a.AddValue(Strings.GetValue(4565), max);
            a.AddValue(Strings.GetValue(4561), min);
        }
        #endregion
    }
}
