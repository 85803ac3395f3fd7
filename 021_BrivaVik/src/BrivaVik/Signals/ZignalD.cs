/*
 * Zignal is the abstract Signal base for complex-valued signals, and ZignalD keeps ComplexDouble
 * samples in data, shared with the base dataArray. Static helpers turn a ZignalD into real-valued
 * SignalD results (magnitude, phase, real and imaginary parts), each calling Invalidate on the new
 * signal before returning it. Convert accepts a ZignalF, which is copied, or a ZignalD, which is
 * returned as is. Copies go through a protected constructor whose copyData flag decides whether
 * samples are cloned, and the clone and cloneEmpty overrides use it.
 */
using System;
using System.Text;
using System.Drawing;
using System.IO;

namespace BrivaVik.Signals
{
    /// <summary>
    /// 
    /// Unfinished.
    /// 
    /// </summary>
    public abstract class Zignal : Signal
    {
        protected Zignal()
        {
        }

        protected Zignal(Zignal s)
            : base(s)
        {
        }
    }

    public class ZignalD : Zignal
    {
        /// <summary>
        /// Unlike the other helpers, this builds the result from the sample count and ScaleX, with
        /// values taken from ArrayTools.Magnitude.
        /// </summary>
        public static SignalD Magnitude(ZignalD s)
        {
            SignalD mag = new SignalD(s.data.Length, s.ScaleX, ArrayTools.Magnitude(s.data));
            mag.Invalidate();
            return mag;
        }
        public static SignalD Phase(ZignalD s)
        {
            // Results are in radians; the output takes its X layout from the source's RangeX.
            SignalD ph = new SignalD(s.data.Length, s.RangeX);
            for (int index = 0; index < s.data.Length; index++)
            {
                // Math.Atan2 of Im and Re gives -π to π, so quadrants are told apart.
                ph.Data[index] = Math.Atan2(s.Data[index].Im, s.Data[index].Re);
            }
            ph.Invalidate();
            return ph;
        }
        public static SignalD Real(ZignalD s)
        {
            SignalD r = new SignalD(s.data.Length, s.RangeX);
            for (int index = 0; index < s.data.Length; index++)
            {
                r.Data[index] = s.data[index].Re;
            }
            r.Invalidate();
            return r;
        }
        public static SignalD Imaginary(ZignalD s)
        {
            SignalD im = new SignalD(s.data.Length, s.RangeX);
            for (int index = 0; index < s.data.Length; index++)
            {
                im.Data[index] = s.data[index].Im;
            }
            im.Invalidate();
            return im;
        }

        /// <summary>
        /// A ZignalD input is returned as the same instance, so changes to the result also change
        /// the input. A ZignalF is copied element by element. Null throws ArgumentNullException,
        /// and any other type throws.
        /// </summary>
        public static ZignalD Convert(Zignal s)
        {
            if (s == null)
            {
                throw new ArgumentNullException("s");
            }
            if (s is ZignalF)
            {
                return new ZignalD((ZignalF)s);
            }
            if (s is ZignalD)
            {
                return (ZignalD)s;
            }
            else
            {
                throw new Exception("ZignalD.Convert(): Conversion from " + s.GetType().Name + " to " + typeof(ZignalD).Name + " not supported.");
            }
        }

        protected ComplexDouble[] data;

        /// <summary>
        /// Complex samples are not scaled on Y, so the factor is fixed at 1.
        /// </summary>
        public override double ScaleY
        {
            get
            {
                return 1;
            }
        }

        /// <summary>
        /// The setter rejects null, keeps the caller's array without copying and marks cached
        /// values stale.
        /// </summary>
        public ComplexDouble[] Data
        {
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException();
                }
                this.dataArray = this.data = value;
                updated = false;
            }
            get
            {
                return this.data;
            }
        }

        public ZignalD()
        {
        }
        /// <summary>
        /// Keeps the caller's array by reference; unlike the Data setter, this constructor does not
        /// check for null.
        /// </summary>
        public ZignalD(ComplexDouble[] data) : this()
        {
            this.dataArray = this.data = data;
            updated = false;
        }
        public ZignalD(ZignalD s)
            : this(s, true)
        {
        }
        /// <summary>
        /// With copyData the sample array is cloned so the copy is independent. Without it only
        /// base settings are copied, and the cache is marked stale.
        /// </summary>
        protected ZignalD(ZignalD s, bool copyData)
            : base(s)
        {
            if (copyData)
            {
                this.dataArray = this.data = (ComplexDouble[])s.data.Clone();
            }
            else
            {
                updated = false;
            }
        }
        public ZignalD(int numSamples)
        {
            this.dataArray = this.data = new ComplexDouble[numSamples];
        }
        /// <summary>
        /// Each ZignalF sample is converted by an explicit cast into a new array; the base
        /// constructor copies the other signal settings.
        /// </summary>
        public ZignalD(ZignalF s)
            : base(s)
        {
            this.dataArray = this.data = new ComplexDouble[s.Data.Length];
            for (int index = 0; index < s.Data.Length; index++)
            {
                this.data[index] = (ComplexDouble)s.Data[index];
            }
            updated = false;
        }

        public override void Update()
        {
            throw new Exception("ZignalD.Update(): not implemented yet.");
        }
        public override void Resize(int newSize)
        {
            throw new Exception("ZignalD.Resize(int): not implemented yet.");
        }
        public override void Draw(System.Drawing.Graphics g, Rectangle canvas, BrivaVik.Ranges.RangeD rangeX, BrivaVik.Ranges.RangeD rangeY, Rectangle clip, System.Drawing.Pen pen, DrawingMethods method)
        {
            throw new Exception("ZignalD.Draw(): not implemented yet.");
        }
        public override void Invert()
        {
            throw new Exception("ZignalD.Invert(): not implemented yet.");
        }
        public override void Stretch(double scale, double center)
        {
            throw new Exception("ZignalD.Stretch(): not implemented yet.");
        }
        /// <summary>Multiplies every sample (real and imaginary part) by scale.</summary>
        public override void Scale(double scale)
        {
            // Builds a new ComplexDouble for each element instead of changing parts in place.
            for (int index = 0; index < this.data.Length; index++)
                this.data[index] = new ComplexDouble(this.data[index].Re * scale, this.data[index].Im * scale);
            this.updated = false;
        }
        /// <summary>Reading this always throws, as for ZignalF; use ScaleX.</summary>
        public override BrivaVik.Ranges.RangeD RangeY
        {
            get { throw new Exception("Signals of the type ZignalD do not have units for X-axis. Use ScaleX property to set non-unit value for individual samples."); }
        }
        public override void ExtendLeft(int numSamples, double value)
        {
            throw new Exception("ZignalD.ExtendLeft(): not implemented yet.");
        }
        public override void ExtendRight(int numSamples, double value)
        {
            throw new Exception("ZignalD.ExtendRight(): not implemented yet.");
        }
        public override void TruncateLeft(int numSamples)
        {
            // ArrayTools replaces the array through ref, so dataArray is reassigned to keep both
            // fields on the same array.
            ArrayTools.TruncateLeft<ComplexDouble>(ref this.data, numSamples);
            this.dataArray = this.data;
            updated = false;
        }
        public override void TruncateRight(int numSamples)
        {
            ArrayTools.TruncateRight<ComplexDouble>(ref this.data, numSamples);
            this.dataArray = this.data;
            updated = false;
        }

        public override void Save(BinaryWriter bw)
        {
            throw new Exception("ZignalD.Save(): not implemented yet.");
        }

        protected override Signal clone()
        {
            return new ZignalD(this, true);
        }
        protected override Signal cloneEmpty()
        {
            return new ZignalD(this, false);
        }
        protected override Signal cloneEmpty(int capacity)
        {
            // Copies settings without samples, then attaches a new array of the requested
            // capacity.
            ZignalD s = new ZignalD(this, false);
            s.dataArray = s.data = new ComplexDouble[capacity];
            // sampleCount is set on the new copy s.
            s.sampleCount = capacity;
            return s;
        }
        protected override Signal resample(int numSamples)
        {
            // Forwards to the public Resample.
            return this.Resample(numSamples); 
        }
    }
}
