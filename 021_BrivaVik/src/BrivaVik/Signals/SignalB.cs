/*
 * Holds a signal whose samples are raw bytes, with each physical Y value given by y.Offset + raw *
 * y.Scale and X positions mapped through the base class. Constructors from the other sample types
 * rescale their raw values into the byte range and adjust the Y scale and offset so that physical
 * values are kept. The arithmetic operators work on clones, so their operands are left as they
 * were. The cached raw min and max are recomputed lazily by Update when updated is false, which
 * most methods that replace or append samples set; RangeY and Draw read them. Save and Load write
 * and read a versioned binary form with GZip-compressed samples, while the ISerializable members
 * cover .NET serialization.
 */
using System;
using BrivaVik.Data.Files;


using System.Text;

using System.Runtime.Serialization;

using System.Runtime.Serialization.Formatters.Binary;

using System.Drawing;

using BrivaVik.Ranges;



namespace BrivaVik.Signals

{
    [Serializable]

    public partial class SignalB : Signal1, ISerializable

    {

        /// <summary>
        /// The raw samples. Each time this array is replaced it is also assigned to the base field
        /// dataArray, so the two always refer to the same array.
        /// </summary>
        protected byte[] data = null;

        /// <summary>
        /// Cached raw extremes, used by RangeY and Draw. They are valid only while updated is true;
        /// otherwise Update rebuilds them from data.
        /// </summary>
        protected byte max;

        protected byte min;



        /// <summary>
        /// Hides the base Clone so that callers get a SignalB back. clone() builds a new SignalB
        /// with a copied sample array, so the copy shares no bytes with the source.
        /// </summary>
        public new SignalB Clone() => (SignalB)clone();

        /// <summary>
        /// Copies the signal's settings without samples: cloneEmpty passes copyData false, which
        /// leaves data at its null default.
        /// </summary>
        public new SignalB CloneEmpty() => (SignalB)cloneEmpty();



        #region operators        

        /// <summary>
        /// Negation and ~ both produce the same result: a copy whose Y offset and scale are negated
        /// by Invert, with the bytes left untouched.
        /// </summary>
        public static SignalB operator -(SignalB s)

        {

            SignalB clone = s.Clone();

            clone.Invert();

            return clone;

        }



        public static SignalB operator ~(SignalB s)

        {

            SignalB clone = s.Clone();

            clone.Invert();

            return clone;

        }



        /// <summary>
        /// Every binary operator below clones its left operand and applies the in-place method to
        /// the clone. For example, a + b leaves both a and b as they were.
        /// </summary>
        public static SignalB operator +(SignalB s0, SignalB s1)

        {

            SignalB clone = s0.Clone();

            clone.Add(s1);

            return clone;

        }



        public static SignalB operator -(SignalB s0, SignalB s1)

        {

            SignalB clone = s0.Clone();

            clone.Subtract(s1);

            return clone;

        }



        /// <summary>
        /// &amp; joins two signals end to end. The instance Concatenate it calls throws unless X
        /// scale, Y scale and Y offset match.
        /// </summary>
        public static SignalB operator &(SignalB s0, SignalB s1)

        {

            SignalB clone = s0.Clone();

            clone.Concatenate(s1);

            return clone;

        }



        public static SignalB operator *(SignalB s, double scale)

        {

            SignalB clone = s.Clone();

            clone.Scale(scale);

            return clone;

        }



        /// <summary>
        /// Division multiplies the Y scale by the reciprocal. A divisor of 0 gives 1.0 / 0, which
        /// is positive infinity, so the result's Y scale becomes infinite.
        /// </summary>
        public static SignalB operator /(SignalB s, double scale)

        {

            SignalB clone = s.Clone();

            clone.Scale(1.0 / scale);

            return clone;

        }



        /// <summary>
        /// &gt;&gt; shifts by i and &lt;&lt; by -i, so s &lt;&lt; 3 and s &gt;&gt; -3 call Shift
        /// with the same argument.
        /// </summary>
        public static SignalB operator >>(SignalB s, int i)

        {

            SignalB clone = s.Clone();

            clone.Shift(i);

            return clone;

        }



        public static SignalB operator <<(SignalB s, int i)

        {

            SignalB clone = s.Clone();

            clone.Shift(-i);

            return clone;

        }



        /// <summary>
        /// Each explicit conversion hands its argument to Convert, which picks the matching
        /// constructor.
        /// </summary>
        public static explicit operator SignalB(SignalSB s)

        {

            return Convert(s);

        }



        public static explicit operator SignalB(SignalS s)

        {

            return Convert(s);

        }



        public static explicit operator SignalB(SignalUS s)

        {

            return Convert(s);

        }



        public static explicit operator SignalB(SignalI s)

        {

            return Convert(s);

        }



        public static explicit operator SignalB(SignalF s)

        {

            return Convert(s);

        }



        public static explicit operator SignalB(SignalD s)

        {

            return Convert(s);

        }



        /// <summary>
        /// An input that is already a SignalB is returned as the same instance, not copied, so
        /// changing the result also changes the input. Any type not listed throws a plain
        /// Exception.
        /// </summary>
        public static SignalB Convert(Signal s)

        {

            if (s == null) throw new ArgumentNullException("s");

            if (s is SignalSB) return new SignalB((SignalSB)s);

            if (s is SignalB) return (SignalB)s;

            if (s is SignalS) return new SignalB((SignalS)s);

            if (s is SignalUS) return new SignalB((SignalUS)s);

            if (s is SignalI) return new SignalB((SignalI)s);

            if (s is SignalF) return new SignalB((SignalF)s);

            if (s is SignalD) return new SignalB((SignalD)s);

            throw new Exception("Cannot convert " + s.GetType().Name + " to " + typeof(SignalB).Name);

        }

        #endregion



        #region static



        /// <summary>
        /// Averages the raw bytes over index 0 to Length - 1 and maps that raw average to physical
        /// units with the Y scale and offset. The overloads below first turn X positions into
        /// indexes with ConvertX.
        /// </summary>
        public static double Average(SignalB s)

        {

            return ArrayTools.Average(s.Data, 0, s.Data.Length - 1) * s.y.Scale + s.y.Offset;

        }



        public static double Average(SignalB s, RangeD range)

        {

            return ArrayTools.Average(s.Data, s.ConvertX(range.Low), s.ConvertX(range.High)) * s.y.Scale + s.y.Offset;

        }



        public static double Average(SignalB s, double start, double end)

        {

            return ArrayTools.Average(s.Data, s.ConvertX(start), s.ConvertX(end)) * s.y.Scale + s.y.Offset;

        }

        /// <summary>
        /// Joins the signals in the order given. A single signal is returned as is, not copied. If
        /// every neighbouring pair has the same X and Y scale and Y offset, the signals are
        /// appended one by one with Concatenate. Otherwise the join goes through SignalD and is
        /// converted back to SignalB, so the Y scale is worked out again from the joined range.
        /// </summary>
        public static SignalB Concatenate(params SignalB[] l)

        {

            if (l == null) throw new ArgumentNullException("l");

            if (l.Length < 1) throw new ArgumentException("Must provide at least two signals to concatenate.", "l");

            if (l.Length == 1) return l[0];



            // The fast path needs each pair of neighbouring signals to match, because instance
            // Concatenate throws on any mismatch in X scale, Y scale or Y offset.
            bool incompat = false;

            for (int i = 1; i < l.Length; i += 1)

            {

                if (l[i - 1].x.Scale != l[i].x.Scale) { incompat = true; break; }

                if (l[i - 1].y.Scale != l[i].y.Scale || l[i - 1].y.Offset != l[i].y.Offset) { incompat = true; break; }

            }

            if (!incompat)

            {

                // The first signal is cloned so that appending to it leaves the caller's l[0]
                // unchanged.
                SignalB cat = l[0].Clone();

                for (int i = 1; i < l.Length; i += 1) cat.Concatenate(l[i]);

                return cat;

            }



            // On the mismatched path every signal is widened to SignalD, which can join them. The
            // final conversion back picks a new Y scale from the joined range.
            SignalD catd = SignalD.Convert(l[0]);

            for (int i = 1; i < l.Length; i += 1)

                catd.Concatenate(SignalD.Convert(l[i]));

            return SignalB.Convert(catd);

        }

        #endregion



        #region constructors

        /// <summary>
        /// Leaves data null, so the instance holds no samples until one is loaded or assigned.
        /// </summary>
        public SignalB() { }



        public SignalB(SignalB s) : this(s, true) { }



        /// <summary>
        /// With copyData true, the sample array is cloned and the cached min and max are carried
        /// over, so no Update is needed. With copyData false, data stays null and updated is
        /// cleared, so the cache is rebuilt on first use.
        /// </summary>
        protected SignalB(SignalB s, bool copyData) : base(s)

        {

            if (copyData)

            {

                dataArray = data = (byte[])s.data.Clone();

                max = s.max;

                min = s.min;

            }

            else



                updated = false;

        }



        /// <summary>
        /// Keeps only the top 8 bits of each 16-bit sample, so the Y scale is multiplied by 2^8
        /// (256), and adds 128 to map them onto bytes, moving the Y offset down by 128 of the new
        /// scale steps so the physical values stay the same. For example, raw -32768 is stored as
        /// 0, and raw 0 is stored as 128.
        /// </summary>
        public SignalB(SignalS s) : base(s)

        {

            y.Scale = s.ScaleY * 256;

            y.Offset = s.OffsetY - 128 * y.Scale;

            dataArray = data = new byte[s.Data.Length];

            for (int i = 0; i < s.Data.Length; i += 1)

                data[i] = (byte)((s.Data[i] >> 8) + 128);

            updated = false;

        }



        /// <summary>
        /// Maps the SignalSB sample range onto bytes by adding 128 to each raw sample, and moves the
        /// Y offset down by 128 scale steps so the physical values stay the same.
        /// </summary>
        public SignalB(SignalSB s) : base(s)
        {
            // The Y scale is not changed here, because each raw step maps one to one. For example,
            // a raw value of -128 is stored as 0.
            y.Offset = s.OffsetY - 128 * s.ScaleY;
            dataArray = data = new byte[s.Data.Length];
            for (int i = 0; i < s.Data.Length; i += 1)
                data[i] = (byte)(s.Data[i] + 128);
            updated = false;
        }

        /// <summary>
        /// Keeps only the top 8 bits of each 16-bit sample, so the Y scale is multiplied by 2^8
        /// (256) to keep the physical units.
        /// </summary>
        public SignalB(SignalUS s) : base(s)
        {
            y.Scale = s.ScaleY * 256;
            dataArray = data = new byte[s.Data.Length];
            for (int i = 0; i < s.Data.Length; i += 1)
                data[i] = (byte)(s.Data[i] >> 8);
            updated = false;
        }

        /// <summary>
        /// Keeps only the top 8 bits of each 32-bit sample, so the Y scale is multiplied by 2^24
        /// (16777216) to keep the physical units, and adds 128 as for SignalS, moving the Y offset
        /// down by 128 of the new scale steps. For example, raw 0x7F000000 is stored as 255.
        /// </summary>
        public SignalB(SignalI s) : base(s)

        {

            // The arithmetic shift keeps the sign, so raw -2^31 becomes -128 and is stored as 0.
            y.Scale = s.ScaleY * 16777216;

            y.Offset = s.OffsetY - 128 * y.Scale;

            dataArray = data = new byte[s.Data.Length];

            for (int i = 0; i < s.Data.Length; i += 1)

                data[i] = (byte)((s.Data[i] >> 24) + 128);

            updated = false;

        }



        /// <summary>
        /// Sets the scale so that the largest absolute value lies 127 steps from the zero level,
        /// which is stored as 128. For example, a range of -2 to 5 gives a scale of 5/127.
        /// </summary>
        public SignalB(SignalF s) : base(s)

        {

            // A signal whose largest magnitude is 0 gets a Y scale of 0.
            double max = Math.Max(Math.Abs(s.RangeY.High), Math.Abs(s.RangeY.Low));

            y.Scale = max / 127;

            y.Offset = -128 * y.Scale;

            dataArray = data = new byte[s.Data.Length];

            for (int i = 0; i < s.Data.Length; i += 1)

                data[i] = (byte)(s.Data[i] / ScaleY + 128);

            updated = false;

        }



        /// <summary>
        /// Uses the same scaling as the SignalF constructor: the largest magnitude of the range
        /// lies about 127 steps from the zero level at 128. A null Data is allowed and leaves data
        /// null, so an empty SignalD still converts.
        /// </summary>
        public SignalB(SignalD s) : base(s)

        {

            double max = Math.Max(Math.Abs(s.RangeY.High), Math.Abs(s.RangeY.Low));

            y.Scale = max / 127;

            y.Offset = -128 * y.Scale;

            if (s.Data != null)

            {

                dataArray = data = new byte[s.Data.Length];

                for (int i = 0; i < s.Data.Length; i += 1)

                    data[i] = (byte)(s.Data[i] / ScaleY + 128);

            }

            updated = false;

        }



        /// <summary>
        /// The new array is zero-filled, so every sample starts at the Y offset.
        /// </summary>
        public SignalB(int numPoints) : this()

        {

            dataArray = data = new byte[numPoints];

        }



        public SignalB(int numPoints, double scaleX, double scaleY) : this(numPoints)

        {

            x.Scale = scaleX;

            y.Scale = scaleY;

        }



        /// <summary>
        /// The X scale spreads the range over numPoints samples. For example, a range of 0 to 10
        /// with 100 points gives a step of 0.1 per sample.
        /// </summary>
        public SignalB(int numPoints, RangeD RangeX, double scaleY)

            : this(numPoints)

        {

            x.Offset = RangeX.Low;

            x.Scale = RangeX.Length / numPoints;

            y.Scale = scaleY;

        }



        /// <summary>
        /// Copies the first numSamples bytes of data and tracks min and max while copying. data
        /// must hold at least numSamples bytes, and an empty array fails at data[0] with
        /// IndexOutOfRangeException.
        /// </summary>
        public SignalB(int numSamples, double scaleX, double scaleY, byte[] data)

            : this(numSamples)

        {

            x.Scale = scaleX;

            y.Scale = scaleY;

            min = max = data[0];

            for (int i = 0; i < numSamples; i += 1)

            {

                this.data[i] = data[i];

                max = Math.Max(max, data[i]);

                min = Math.Min(min, data[i]);

            }

        }



        /// <summary>
        /// Keeps a reference to the caller's array rather than a copy, so later writes by the
        /// caller show up in this signal. min and max are not computed here.
        /// </summary>
        public SignalB(double offsetX, double scaleX, double offsetY, double scaleY, byte[] data)

            : this()

        {

            x.Offset = offsetX;

            x.Scale = scaleX;

            y.Offset = offsetY;

            y.Scale = scaleY;

            dataArray = this.data = data;

        }



        public SignalB(System.IO.BinaryReader br) : this() { this.Load(br); }



        /// <summary>
        /// Copies samples from start up to, but not including, end. If end is below start, the
        /// length is negative, and creating the array throws OverflowException.
        /// </summary>
        public SignalB(SignalB s, int start, int end) : this()

        {

            if (s == null) throw new ArgumentNullException("s");

            if (start < 0)

                throw new ArgumentOutOfRangeException("start", "start must be positive.");

            if (end > s.data.Length) throw new ArgumentOutOfRangeException("end", "end must be within the Data array bounds.");



            x.Offset = s.x.Offset;

            x.Scale = s.x.Scale;

            y.Offset = s.y.Offset;

            y.Scale = s.y.Scale;



            int length = end - start;

            dataArray = data = new byte[length];

            Array.Copy(s.data, start, data, 0, length);

        }



        /// <summary>
        /// Cuts the X range from start to end. The indexes are computed with the X scale already
        /// taken from s. For example, with an offset of 0 and a scale of 0.01, the range 1.0 to 2.0
        /// copies indexes 100 to 199, and the new X offset is start itself.
        /// </summary>
        public SignalB(SignalB s, double start, double end) : this(s, false)

        {

            if (s == null) throw new ArgumentNullException("s");

            x.Offset = start;

            int first = (int)((start - s.x.Offset) / x.Scale);

            int last = (int)((end - s.x.Offset) / x.Scale);

            if (first < 0) throw new ArgumentOutOfRangeException("start");

            if (last > s.data.Length) throw new ArgumentOutOfRangeException("end");



            int length = last - first;

            dataArray = data = new byte[length];

            max = min = s.data[first];

            int j = 0;

            try

            {

                for (int i = first; i < last; i += 1)

                {

                    data[j] = s.data[i];

                    max = Math.Max(max, data[j]);

                    min = Math.Min(min, data[j]);

                    j += 1;

                }

                // updated is set only after the loop has finished. If the copy stops early,
                // updated stays false from this(s, false), so Update rebuilds min and max later.
                updated = true;

            }

            catch (IndexOutOfRangeException)

            {

            }

        }



        #endregion



        #region Serialization



        /// <summary>
        /// Reads back the "data", "max" and "min" entries under the same keys that GetObjectData
        /// writes. The base constructor restores the rest.
        /// </summary>
        protected SignalB(SerializationInfo info, StreamingContext context)

            : base(info, context)

        {

            dataArray = data = (byte[])info.GetValue("data", typeof(byte[]));

            max = info.GetByte("max");

            min = info.GetByte("min");

        }

        #endregion





        // methods

        #region properties

        public override RangeD RangeY

        {

            get

            {

                if (!updated) Update();

                // A negative Y scale, for example after Invert, maps the raw minimum to the larger
                // physical value, so the ends are swapped to keep Low below High. With a scale of
                // -0.5 and an offset of 0, min 10 and max 20 give the range -10 to -5.
                if (y.Scale > 0) return new RangeD(ConvertY(min), ConvertY(max));

                return new RangeD(ConvertY(max), ConvertY(min));

            }

        }



        public byte[] Data

        {

            // The setter keeps the given array without copying it and clears updated, so RangeY
            // and Draw recompute min and max on next use.
            set

            {

                if (value == null)

                    throw new ArgumentNullException();

                dataArray = data = value;

                updated = false;

            }

            get { return data; }

        }

        #endregion





        /// <summary>
        /// An empty or null array leaves min and max as they were but still sets updated.
        /// </summary>
        public override void Update()

        {

            if (data != null && data.Length > 0)

            {

                min = max = data[0];

                for (int i = 1; i < data.Length; i += 1)

                {

                    max = Math.Max(max, data[i]);

                    min = Math.Min(min, data[i]);

                }

            }

            updated = true;

        }



        /// <summary>
        /// Array.Resize replaces data with a new array when the size changes. Samples are kept up
        /// to the new size, and any added ones are zero, so dataArray has to be reassigned.
        /// </summary>
        public override void Resize(int newSize)

        {

            UnwrapC();

            Array.Resize(ref data, newSize);

            dataArray = data;

        }



        #region conversion

        /// <summary>
        /// Maps a raw byte to a physical value. For example, with an offset of -128 * 0.5 and a
        /// scale of 0.5, raw 130 gives 1.0.
        /// </summary>
        public double ConvertY(byte s) { return y.Offset + s * y.Scale; }

        /// <summary>
        /// The inverse of the line above: the value is rounded to the nearest raw step and cast to
        /// sbyte without overflow checking.
        /// </summary>
        public sbyte ConvertY(double d) { return unchecked((sbyte)Math.Round((d - y.Offset) / y.Scale)); }

        public RangeD ConvertY(RangeB s) { return y.Offset + s * y.Scale; }

        /// <summary>
        /// Rounds both ends of the converted range to raw steps.
        /// </summary>
        public RangeB ConvertY(RangeD d) { return RangeB.Round((d - y.Offset) / y.Scale); }

        #endregion



        public override RangeD GetRangeY(RangeD rangeX)

        {

            // Finds the raw range between the sample indexes for the two X bounds, then maps it to
            // physical units.
            return y.Offset + ArrayTools.Range(data, ConvertX(rangeX.Low), ConvertX(rangeX.High)) * y.Scale;

        }



        public override RangeD GetRangeY(double start, double end)

        {

            return y.Offset + ArrayTools.Range(data, ConvertX(start), ConvertX(end)) * y.Scale;

        }



        /// <summary>
        /// x is a sample index, not an X position.
        /// </summary>
        public override double GetValue(int x) { return ConvertY(data[x]); }



        /// <summary>
        /// Draws only where the requested X range, the clip columns and the requested Y range all
        /// overlap the signal; otherwise it returns without drawing.
        /// </summary>
        public override void Draw(Graphics g, Rectangle canvas, RangeD rangeX, RangeD rangeY,

            Rectangle clip, Pen pen, DrawingMethods drawType)

        {

            if (this.data == null) return;

            if (this.data.Length == 0) return;

            if (!updated) Update();



            // From here on, the local RangeI named data holds the indexes of the visible samples
            // and hides the field, so the sample array is reached as this.data.
            if (!rangeX.Intersects(RangeX)) return;

            // data coods

            RangeD intersectionX = rangeX.Intersection(RangeX);



            // left, right

            RangeI data = new RangeI(

                ConvertX(intersectionX.Low),

                ConvertX(intersectionX.High));



            // screen coords

            RangeI canvasX = new RangeI(

                (int)(canvas.Left + (intersectionX.Low - rangeX.Low) / rangeX.Length * (canvas.Right - canvas.Left)),

                (int)(canvas.Left + (intersectionX.High - rangeX.Low) / rangeX.Length * (canvas.Right - canvas.Left)));



            // canvasX holds the pixel columns of the visible part. For example, with a view of 0
            // to 10, a signal covering 5 to 20 and a canvas from 0 to 100, canvasX is 50 to 100.
            RangeI clipX = new RangeI(

                clip.Left,

                clip.Right);



            // no overlap => return

            if (!canvasX.Intersects(clipX)) return;

            clipX = canvasX.Intersection(clipX);



            if (!rangeY.Intersects(RangeY)) return;

            RangeD intersectionY = rangeY.Intersection(RangeY);



            // y-Scale (to convert between Y-data and C-coods )

            double yScale = (canvas.Top - canvas.Bottom) / rangeY.Length;

            // offset (to convert Y data to Canvas coods)

            double offset = canvas.Bottom - rangeY.Low * yScale;



            // Combines the two affine maps so that pixel = scaleOffset + raw * scale. The Y scale
            // in pixels is negative because screen rows grow downward: a canvas from 0 to 200
            // showing 0 to 10 gives -20 per unit, and 5 lands on row 100.
            double scale = y.Scale * yScale;

            double scaleOffset = offset + y.Offset * yScale;

            // A view of zero height makes the pixel scale infinite, which is reported here rather
            // than passed to DrawLine.
            if (double.IsNaN(scale) || double.IsInfinity(scale))

                throw new BrivaVikException("scale calc.");

            if (double.IsNaN(scaleOffset) || double.IsInfinity(scaleOffset))

                throw new BrivaVikException("scale offset calc.");



            // With more samples than pixel columns, each column stands for a window of samples.
            // spread is the number of samples per column, and first is the fractional index at the
            // canvas's left edge. For example, a view of length 10 with an X scale of 0.001 on
            // 1000 columns gives a spread of 10.
            if (this.data.Length > canvas.Width)

            {

                // spread is counted over the visible X range, from the sample at the canvas' left
                // edge.
                float spread = (float)(rangeX.Length / x.Scale / canvas.Width);
                float first = (float)((rangeX.Low - x.Offset) / x.Scale);

                int prevA, dataA, prevB, dataB;

                switch (drawType)

                {

                    // loop through screen coods, plot max and min

                    case DrawingMethods.MinMax:

                        // Each column's window runs from the previous column's end index to its
                        // own. The indexes are clamped to the array, so columns past the data
                        // reuse the last sample.
                        dataA = Math.Min(Math.Max(0, (int)(first + Math.Max(0, clipX.Low - canvas.Left) * spread)), (this.data.Length - 1));

                        for (int i = Math.Max(0, clipX.Low - canvas.Left); i <= clipX.High - canvas.Left; i += 1)

                        {

                            prevA = dataA;

                            dataA = Math.Min(Math.Max(0, (int)(first + (i + 1) * spread)), (this.data.Length - 1));

                            RangeD range = scaleOffset + ArrayTools.Range(this.data, prevA, dataA) * scale;



                            prevB = (int)range.Low;

                            dataB = (int)range.High;

                            // When the window's pixel rows differ by 0 or 1, a short horizontal
                            // stroke is drawn, so that a flat stretch still shows. Otherwise a
                            // vertical bar spans the window's minimum to maximum.
                            if (dataB - prevB < 2 && dataB - prevB > -1)

                                g.DrawLine(pen, canvas.Left + i, prevB, canvas.Left + i + 1, prevB);

                            else g.DrawLine(pen, canvas.Left + i, prevB, canvas.Left + i, dataB);

                        }



                        break;

                    // loop through screen coods, plot average

                    case DrawingMethods.Average:

                        // The first point averages the samples from the left edge to half a column
                        // in. Each later point averages the samples between neighbouring column
                        // centres, and the points are joined with lines across the full canvas
                        // width.
                        dataA = Math.Min(Math.Max(0, (int)(first + spread / 2f)), (this.data.Length - 1));

                        dataB = (int)(scaleOffset + ArrayTools.Average(this.data, Math.Min(Math.Max(0, (int)first), dataA), dataA) * scale);

                        for (int i = 1; i <= canvas.Width; i += 1)

                        {

                            prevA = Math.Min(dataA, (this.data.Length - 1));

                            dataA = Math.Min(Math.Max(0, (int)(first + (i + 0.5f) * spread)), (this.data.Length - 1));



                            prevB = dataB;

                            dataB = (int)(scaleOffset + ArrayTools.Average(this.data, prevA, dataA) * scale);



                            g.DrawLine(pen, canvas.Left + i - 1, prevB, canvas.Left + i, dataB);

                        }

                        break;

                }

            }

            else

            {

                // loop through data, draw the path  

                double visibleDataNumber = canvas.Width / rangeX.Length;



                // visibleDataNumber is the number of pixels per X unit, and dataSpace the number
                // of pixels per sample. For example, 1000 columns showing a length of 10 give 100
                // pixels per unit, and an X scale of 0.05 gives 5 pixels per sample.
                float dataSpace = (float)(visibleDataNumber * this.x.Scale);



                int cL = canvas.Left + (int)Math.Round((ConvertX(data.Low) - rangeX.Low) * visibleDataNumber);

                // Steps back one sample when the first visible sample lies inside the canvas, so
                // that the line enters from the left edge. The matching step on the right adds one
                // sample, clamped to the array.
                if (cL > canvas.Left && data.Low > 0)

                {

                    --data.Low;

                    cL = canvas.Left + (int)Math.Round((ConvertX(data.Low) - rangeX.Low) * visibleDataNumber);

                }

                data.High = Math.Min(this.data.Length - 1, data.High + 1);

                int x, xx;

                int y, yy;



                xx = cL;

                yy = (int)(scaleOffset + this.data[data.Low] * scale);

                for (int i = 1; i < (data.Length + 1); i += 1)

                {

                    x = xx;

                    // Each x position is taken from cL plus i sample widths, rather than added
                    // onto the last one, so rounding does not build up along the line.
                    xx = cL + (int)(i * dataSpace);

                    y = yy;

                    yy = (int)(scaleOffset + this.data[data.Low + i] * scale);

                    g.DrawLine(pen, x, y, xx, yy);

                }

            }

        }



        /// <summary>
        /// Negating both the offset and the scale negates every physical value without touching the
        /// bytes. For example, with an offset of 1 and a scale of 0.5, raw 4 goes from 3 to -3.
        /// </summary>
        public override void Invert()

        {

            y.Offset = -y.Offset;

            y.Scale = -y.Scale;

        }



        /// <summary>
        /// Forwards to the typed overload when the argument is a SignalB.
        /// </summary>
        public override void Concatenate(Signal s)

        {

            if (s is SignalB)

            {

                this.Concatenate((SignalB)s);

                return;

            }

            throw new NotImplementedException();

        }



        public void Concatenate(SignalB s)

        {

            // All three checks must pass before data is resized, so a rejected signal leaves this
            // one unchanged.
            if (s.x.Scale != x.Scale) throw new ArgumentException("Signals must have the same X Scale to be concatenated", "s");

            if (s.y.Offset != y.Offset) throw new ArgumentException("Signals must have the same Y offset to be concatenated",

                "s");

            if (s.y.Scale != y.Scale) throw new ArgumentException("Signals must have the same Y scale to be concatenated", "s");



            if (s.Data == null || s.Data.Length == 0) return;



            int oldlen = data.Length;

            Array.Resize(ref data, data.Length + s.data.Length);

            dataArray = data;

            // Since the checks above force equal offsets and scales, shift works out to 0 here,
            // and the bytes are appended as they are.
            short shift = (short)(s.y.Offset / s.y.Scale - y.Offset / y.Scale);

            for (int i = 0; i < s.data.Length; i += 1)

                data[oldlen + i] = (byte)(s.data[i] + shift);

            updated = false;

        }



        /// <summary>
        /// Only the scale is multiplied, not the offset. With an offset of 2 and a scale of 1, raw
        /// 10 reads 12; after Scale(2) it reads 22.
        /// </summary>
        public override void Scale(double scale) { y.Scale *= scale; }
        public override void Stretch(double scale, double center) { throw new NotImplementedException(); }



        /// <summary>
        /// Returns a new signal with numSamples points over the same X span, with the same Y scale
        /// and offset. Shrinking averages windows of about spread samples around each output point.
        /// Growing interpolates linearly between neighbouring samples. An equal count returns a copy.
        /// </summary>
        public SignalB Resample(int numSamples)

        {

            if (numSamples < 1) throw new ArgumentOutOfRangeException();

            // The new X scale keeps the total span. For example, 10 samples at 0.1 resampled to 4
            // gives a step of 0.25.
            SignalB sample = new SignalB(numSamples, x.Scale * data.Length / numSamples, y.Scale);
            sample.x.Offset = x.Offset;
            sample.y.Offset = y.Offset;

            if (numSamples != data.Length)

            {

                if (numSamples < data.Length)

                {

                    float spread = (float)data.Length / (float)numSamples;

                    // Sample 0 is set here only to seed min and max; the loop below overwrites it.
                    sample.data[0] = ArrayTools.Average(data, 0, (int)(spread / 2f));

                    sample.min = sample.max = sample.data[0];

                    for (int i = 0; i < numSamples; i += 1)

                    {

                        // Each window runs from (i - 0.5) * spread to (i + 0.5) * spread and is
                        // clamped to the array. For example, 10 samples shrunk to 4 give a spread
                        // of 2.5 and the windows 0-1, 1-3, 3-6 and 6-8.
                        sample.data[i] = ArrayTools.Average(data, Math.Max(0, (int)((i - 0.5f) * spread)), Math.Min(data.Length - 1, (int)((i + 0.5f) * spread)));

                        sample.max = Math.Max(sample.max, sample.data[i]);

                        sample.min = Math.Min(sample.min, sample.data[i]);

                    }

                }

                else

                {

                    sample.min = min;

                    sample.max = max;

                    // Output positions prevA to dataA fall between input samples i and i + 1 and
                    // are interpolated from them. For example, 3 samples grown to 5 give a spread
                    // of 2.5: input 0 fills outputs 0 to 2, and input 1 fills outputs 2 to 4. The
                    // original min and max still hold, because interpolated values lie between
                    // neighbours.
                    float spread = (float)numSamples / (float)(data.Length - 1);

                    int prevA;

                    int dataA = 0;

                    for (int i = 0; i < data.Length - 1; i += 1)

                    {

                        prevA = dataA;

                        dataA = (int)(spread * (i + 1));

                        for (int j = prevA; j <= dataA && j < numSamples; j += 1)

                            sample.data[j] = (byte)(data[i] + (data[i + 1] - data[i]) * (j - prevA) / spread);

                    }

                }

            }

            else return Clone();



            return sample;

        }



        public override void ExtendLeft(int numSamples, double value)

        {

            // Converts the physical value to a raw step, then reinterprets it as a byte without
            // overflow checking before passing it on as a short.
            ExtendLeft(numSamples, (short)unchecked((byte)ConvertY(value)));

        }



        /// <summary>
        /// Builds a new array only when there are no samples yet. ArrayTools.SetValue is skipped
        /// for 0, because a new array is already all zero.
        /// </summary>
        public void ExtendLeft(int numSamples, short value)

        {

            if (data == null)

            {

                data = new byte[numSamples];

                if (value != 0)

                    ArrayTools.SetValue(data, value);

            }

            else throw new NotImplementedException();

            dataArray = data;

            updated = false;

            // Moves the X offset left by the added span, so that the first sample starts that much
            // earlier. For example, 10 samples at 0.1 lower the offset by 1.0.
            x.Offset -= numSamples * x.Scale;

        }



        public override void ExtendRight(int numSamples, double value)

        {

            ExtendRight(numSamples, (short)unchecked((byte)ConvertY(value)));

        }



        /// <summary>
        /// Unlike ExtendLeft, the X offset stays put, because any new samples follow the existing
        /// start.
        /// </summary>
        public void ExtendRight(int numSamples, short value)

        {

            if (data == null)

            {

                data = new byte[numSamples];

                if (value != 0)

                    ArrayTools.SetValue(data, value);

            }

            else throw new NotImplementedException();

            dataArray = data;

            updated = false;

        }



        public override void TruncateLeft(int numSamples)

        {

            // The helper takes the array by ref and may replace it, so dataArray is reassigned and
            // the cache is marked stale.
            ArrayTools.TruncateLeft(ref data, numSamples);

            dataArray = data;

            updated = false;

        }



        public override void TruncateRight(int numSamples)

        {

            ArrayTools.TruncateRight(ref data, numSamples);

            dataArray = data;

            updated = false;

        }



        /// <summary>
        /// Reads RangeY, which may run Update first. Data must not be null, because its Length is
        /// read.
        /// </summary>
        public override string ToString()

        {

            return GetType()?.ToString() + ": "

                + x.Unit.ToString(ConvertX(0)) + " - "

                + x.Unit.ToString(ConvertX(Data.Length - 1)) + " - "

                + Data.Length + " points, "

                + y.Unit.ToString(RangeY.Low) + " - "

                + y.Unit.ToString(RangeY.High) + ".";

        }



        protected override Signal clone() => new SignalB(this, true);

        protected override Signal cloneEmpty() => new SignalB(this, false);

        /// <summary>
        /// The zero-filled array goes through the Data setter, which clears updated, so min and max
        /// are recomputed when first needed.
        /// </summary>
        protected override Signal cloneEmpty(int capacity) => new SignalB(this, false) { Data = new byte[capacity] };



        protected override Signal resample(int numSamples) => Resample(numSamples);



        #region save and load

        // methods

        public override void Save(System.IO.BinaryWriter bw) => save_1_0(bw);



        /// <summary>
        /// The layout must match LoadVersion1: a type name, major and minor version bytes, the base
        /// fields from SaveData, the sample count, then a compressed flag, the compressed length
        /// and the GZip bytes.
        /// </summary>
        protected void save_1_0(System.IO.BinaryWriter bw)

        {

            // header

            bw.Write("BrivaVik.Signals.SignalB"); // in order to instantiate the correct object type

            bw.Write((byte)1); // major version number

            bw.Write((byte)3); // minor version number



            SaveData(bw);



            // A null or empty array is written as a count of 0 with no compressed flag, which
            // matches the reader skipping the flag when the count is not above zero.
            if (data != null && data.Length > 0)

            {

                bw.Write(data.Length);



                // store compressed

                bool compressed = true;

                bw.Write(compressed);

                if (compressed)

                {

                    using (System.IO.MemoryStream ms = new System.IO.MemoryStream())

                    {

                        using (ICSharpCode.SharpZipLib.GZip.GZipOutputStream zipStream = new ICSharpCode.SharpZipLib.GZip.GZipOutputStream(ms))

                        {

                            // With IsStreamOwner false, disposing the GZip stream finishes the
                            // GZip data but leaves ms open, so its length and bytes can still be
                            // read below.
                            zipStream.IsStreamOwner = false;

                            using (System.IO.BinaryWriter temp = new System.IO.BinaryWriter(zipStream))

                            {

                                for (int i = 0; i < data.Length; i += 1)

                                    temp.Write(data[i]);

                            }



                            // This runs after the inner using has disposed the writer and the GZip
                            // stream, so the length includes the complete GZip trailer.
                            bw.Write((int)ms.Length);

                            ms.WriteTo(bw.BaseStream);



                        }

                    }

                }

                else for (int i = 0; i < data.Length; i += 1)

                        bw.Write(data[i]);

            }

            else bw.Write(0);

        }





        /// <summary>
        /// Reads a trace written by Save: a type name string, then a major and a minor version
        /// byte, then the body. Only major version 1 is accepted; any other major version throws
        /// BrivaVikFileVersionException.
        /// </summary>
        public void Load(System.IO.BinaryReader br)

        {

            long pos = br.BaseStream.Position;

            br.PeekChar();

            string name = br.ReadString();

            // The name must equal the string that save_1_0 writes first; a signal saved by another
            // type is refused before any field is read.
            if (name != "BrivaVik.Signals.SignalB")

            {

                throw new Exception("Data being loaded into an object of type " + this.GetType().Name + " is intended for another, unrelated signal type.");

            }



            byte majorVersion = br.ReadByte();

            byte minorVersion = br.ReadByte();

            if (majorVersion == 1)

            {

                LoadVersion1(br, minorVersion);

                return;

            }

            throw new BrivaVikFileVersionException("Data being loaded into an object of type " + this.GetType().Name +

                " is stored in version " + majorVersion + "." + minorVersion +

                " format, which the current software does not support.");

        }



        /// <summary>
        /// Reads the base fields first with LoadData, matching SaveData in save_1_0. A count of
        /// zero or less leaves data as it was, for example null after the parameterless
        /// constructor.
        /// </summary>
        protected void LoadVersion1(System.IO.BinaryReader br, byte minorVer)

        {

            try

            {

                LoadData(br);

                int nData;

                nData = br.ReadInt32();

                if (nData > 0)

                {

                    bool compressed;

                    compressed = br.ReadBoolean();

                    dataArray = data = new byte[nData];

                    if (compressed)

                    {

                        byte[] buffer;

                        // The compressed block is preceded by its byte length. It is decompressed
                        // from memory, and exactly nData bytes are read back from it.
                        buffer = new byte[br.ReadInt32()];

                        br.BaseStream.Read(buffer, 0, buffer.Length);

                        using (System.IO.BinaryReader temp = new System.IO.BinaryReader(new ICSharpCode.SharpZipLib.GZip.GZipInputStream(new System.IO.MemoryStream(buffer))))

                            for (int i = 0; i < nData; i += 1)

                                data[i] = temp.ReadByte();

                        buffer = null;

                    }

                    else

                    {

                        for (int i = 0; i < nData; i += 1)

                            data[i] = br.ReadByte();

                    }



                }



            }

            catch (Exception)

            {

                // Any failure in the body, including a short stream or corrupt GZip data, comes
                // out as BrivaVikFileVersionException with the minor version in the message.
                throw new BrivaVikFileVersionException("There was a problem loading the signal " + GetType().Name + ". The data stored in the signal is stored in a version newer than what is supported (1." + minorVer + ").");

            }



        }

        #endregion

        #region ISerializable Members





        /// <summary>
        /// Base fields are written first by GetObjectData, then the "data", "max" and "min" entries
        /// that the serialization constructor reads.
        /// </summary>
        void ISerializable.GetObjectData(SerializationInfo a, StreamingContext b)

        {

            GetObjectData(a, b);

            a.AddValue("data", data);

            a.AddValue("max", max);

            a.AddValue("min", min);

        }



        #endregion



    }

}
