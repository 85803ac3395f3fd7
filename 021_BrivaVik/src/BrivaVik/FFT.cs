using System;
using System.Linq;
using System.Text;

using System.Runtime.InteropServices;

using Velbebex;
using NorleFen.Performance;

using BrivaVik.Signals;

#region BrivaVik

namespace BrivaVik
{
    #region RDFTD
    /// <summary>
    /// Real-to-complex transform of fixed length 2^order, chosen at construction; every Run,
    /// Forward and Inverse call must pass data of matching length. Owns pSpec and releases it on
    /// Dispose or finalization.
    /// </summary>
    public class RDFTD : IDisposable
    {
        #region Fields

        protected IFFT64State pSpec;

        protected int order;

        #endregion

        #region Properties

        public int Length
        {
            get
            {
                return (int)Math.Pow(2.0, order);
            }
        }

        #endregion

        #region Constructors
        public RDFTD(int numSamples)
        {
            // Math.Log truncates, so a non-power-of-two count rounds down here and is then
            // rejected by the check below. Example: 1000 gives order 9, 2^9 = 512, not 1000.
            order = (int)Math.Log(numSamples, 2);

            if (Math.Pow(2, order) != numSamples)
                throw new ArgumentException("Number of input data samples for RDFTD must be a power of 2.",
                    "numSamples");

            // pSpec is resolved from the container and sized once here, so a new instance is
            // needed for any other length.
            pSpec = SimpleIoC.Current.Resolve<IFFT64State>();
            pSpec.Alloc(order);
        }

        ~RDFTD()
        {
            TearDown(false);
        }

        public void Dispose()
        {
            TearDown(true);
            GC.SuppressFinalize(this);
        }

        bool disposed;

        /// <summary>
        /// The disposed flag makes a second Dispose or a later finalizer run a no-op, so pSpec is
        /// released only once; pSpec is null when the constructor threw.
        /// </summary>
        private void TearDown(bool disposing)
        {
            if (disposed) return;
            disposed = true;
            pSpec?.Dispose();
        }
        #endregion

        #region Methods

        /// <summary>
        /// Returns N/2 magnitudes for N samples. ScaleX becomes the frequency bin width. Example: N
        /// = 1024 at ScaleX 0.001 s gives 512 bins of 0.5 / (0.001 * 512) = 0.9765625 Hz.
        /// </summary>
        public SignalD Run(SignalD s)
        {
            if (s.Data.Length != Math.Pow(2.0, order))
                throw new ArgumentException("RDFTD.Run(...) : signal length does not match number of samples specified in constructor");

            SignalD r = new SignalD((s.Data.Length / 2));
            // The buffer holds N + 2 complex values, more than the N/2 + 2 used by Forward, and
            // only the first r.Data.Length magnitudes are read.
            Ipp64fc[] fft = new Ipp64fc[s.Data.Length + 2];
            pSpec.Forward(s.Data, fft);
            IMathsComplex imath = (IMathsComplex)SimpleIoC.Current.Resolve<IMaths>();
            imath.Magnitude(fft, r.Data, r.Data.Length);
            r.ScaleX = 0.5 / (s.ScaleX * r.Data.Length);
            // Only a time X axis is relabelled as frequency; any other unit is left as it was even
            // though ScaleX is now a bin width.
            if (s.UnitX.GetType() == BrivaVik.Units.StaticUnits.Time.GetType())
                r.UnitX = BrivaVik.Units.StaticUnits.Frequency;
            return r;
        }

        /// <summary>
        /// Array form of Run: the same N/2 magnitudes with no axis scaling or units.
        /// </summary>
        public double[] Run(double[] a)
        {
            if (a == null)
                throw new ArgumentNullException("RDFTD.Run(double[]) : input data cannot be null");
            if (a.Length != Math.Pow(2.0, order))
                throw new ArgumentException(
                    "RDFTD.Run(double[]): input data length does not match number of samples specified in constructor");

            double[] m = new double[a.Length / 2];
            Ipp64fc[] fft = new Ipp64fc[a.Length + 2];
            pSpec.Forward(a, fft);
            IMathsComplex imath = (IMathsComplex)SimpleIoC.Current.Resolve<IMaths>();
            imath.Magnitude(fft, m, m.Length);
            return m;
        }

        /// <summary>
        /// Returns the raw complex spectrum as N/2 + 2 values; this length is exactly what
        /// Inverse(Ipp64fc[]) expects back.
        /// </summary>
        public Ipp64fc[] Forward(double[] a)
        {
            if (a == null)
                throw new ArgumentNullException("Forward(double[]) : a cannot be null");
            if (a.Length != Math.Pow(2.0, order))
                throw new ArgumentException("Forward(double[]): input data length does not match number of samples specified in constructor");

            Ipp64fc[] r = new Ipp64fc[a.Length / 2 + 2];

            pSpec.Forward(a, r);

            return r;
        }

        /// <summary>
        /// Expects the N/2 + 2 complex layout produced by Forward and yields (len - 2) * 2 = N real
        /// samples.
        /// </summary>
        public SignalD Inverse(ZignalD s)
        {
            if (s == null)
                throw new ArgumentNullException("Inverse(ZignalD) : s cannot be null");
            if (s.Data.Length != Math.Pow(2.0, order) / 2 + 2)
                throw new ArgumentException("Inverse(ZignalD): input data (ZignalD) length does not match number of samples specified in constructor");

            SignalD outs = new SignalD((s.Data.Length - 2) * 2);
            // The array is pinned so its address stays fixed while pSpec.Inverse reads through the
            // raw pointer. If Inverse throws, Free is never reached and the array stays pinned.
            GCHandle pinned = GCHandle.Alloc(s.Data, GCHandleType.Pinned);
            System.IntPtr addr = pinned.AddrOfPinnedObject();
            pSpec.Inverse(addr, outs.Data);
            pinned.Free();
            // Example: for N = 1024, s.Data.Length is 514, so ScaleX becomes 0.5 / (s.ScaleX *
            // 512). As in Run, this divides by N/2, so the sample spacing round-trips.
            outs.ScaleX = 0.5 / (s.ScaleX * (s.Data.Length - 2));
            return outs;
        }

        public double[] Inverse(Ipp64fc[] a)
        {
            if (a == null)
                throw new ArgumentNullException("Inverse(Ipp64fc[]): a cannot be null");
            if (a.Length != Math.Pow(2.0, order) / 2 + 2)
                throw new ArgumentException("Inverse(Ipp64fc[]): input data length does not match number of samples specified in constructor");

            double[] data = new double[(a.Length - 2) * 2];
            // The array is pinned so the native inverse can read it by address; it is released
            // right after the call.
            GCHandle pinned = GCHandle.Alloc(a, GCHandleType.Pinned);
            IntPtr addr = pinned.AddrOfPinnedObject();
            pSpec.Inverse(addr, data);
            pinned.Free();
            return data;
        }

        #endregion
    }

    #endregion

    #region SlidingRDFT
    /// <summary>
    /// SlidingRDFT is similar to Sliding DFT : you just have to use StaticUnits.Time to use time windows
    /// or use frequency units for sample lengths and sample shifts.
    /// </summary>
    public abstract class SlidingRDFTS
    {
        public const string Name = "Sliding RDFT (Short)";
    }

    public abstract class SlidingRDFTI
    {
        public const string Name = "Sliding RDFT (Integer)";
    }

    /// <summary>
    /// Short-time spectrum over float signals. Each output row is the magnitude spectrum of one
    /// window centred on windowIndex * windowShift.
    /// </summary>
    public class SlidingRDFTF
    {
        public const string Name = "Sliding RDFT (Float)";

        #region Fields
        protected WindowTypes windowType;

        protected double windowLength;
        // The RDFT is calculated from this time to this time + window length.
        // Example : windowShift = 0.1 , windowLength = 1 => window[0] = RDFT(0 <= t < 1.0), window[1] = RDFT(0.1 <= t < 1.1).
        // windowLength and windowShift must be in the same units as the X-Axis of the signal.
        protected double windowShift;

        #endregion

        #region Constructors

        /// <summary>
        /// SlidingRDTF work in the same units as input signal.It means that if you have StaticUnits.Time on the x axis
        /// then the window length and window shift parameters must be expressed in time units : 0.1 means 100 ms.
        /// </summary>
        public SlidingRDFTF(WindowTypes windowType, double windowLength, double windowShift)
        {
            this.windowType = windowType;
            this.windowLength = windowLength;
            this.windowShift = windowShift;
        }
        #endregion

        #region Methods
        /// <summary>
        /// Any conversion failure is rethrown as NotSupportedException, and the original exception
        /// is dropped.
        /// </summary>
        public Signal2F Run(Signal s)
        {
            SignalF ss;
            try
            {
                ss = SignalF.Convert(s);
            }
            catch (Exception)
            {
                throw new NotSupportedException("SlidingDFT cannot be applied to signal type " + s.GetType().Name + ".");
            }
            return Run(ss, BrivaVik.Units.StaticUnits.Frequency);
        }

        public Signal2F Run(SignalF s, BrivaVik.Units.UnitBase frequencyUnits)
        {
            #region sample lengths
            // idealLength samples are copied per window. The transform length is a power of two
            // near it but no shorter, and the rest of the buffer is left as it is or zero-filled.
            int idealLength = (int)(windowLength / s.ScaleX);
            int length = FFT.GetNearestPow2(idealLength);
            if (length < idealLength) length <<= 1;
            #endregion
            #region data step
            // If windowShift is less than one sample, dataStep is 0 and the division on the next
            // lines throws DivideByZeroException.
            int dataStep = (int)(windowShift / s.ScaleX);
            #endregion
            #region windows
            int windowsCount = s.Data.Length / dataStep;
            #endregion
            #region results
            // There are length/2 frequency columns, matching the N/2 magnitudes returned by the
            // transform.
            Signal2F ret = new Signal2F(windowsCount, (length >> 1));
            ret.OffsetX = s.OffsetX;
            ret.ScaleX = s.RangeX.Length / windowsCount;
            ret.UnitX = s.UnitX;
            #endregion
            #region temporary signal
            // One scratch buffer is reused for every window, so earlier contents can remain past
            // idealLength when length is greater than idealLength.
            SignalF t = s.CloneEmpty();
            t.Data = new float[length];
            #endregion
            #region initialize DFT
            RDFTF rdft = new RDFTF(length);
            #endregion
            #region iterate windows
            for (int windowIndex = 0; windowIndex < ret.Data.GetLength(0); windowIndex++)
            {
                #region copy data segment for processing
                // Windows are centred on their step position, so the first ones start before
                // sample 0.
                int dataIndex = (windowIndex * dataStep) - (idealLength / 2);
                int dataLimit = dataIndex + idealLength;
                if (dataIndex > 0)
                {
                    if (dataLimit < s.Data.Length)
                        Array.Copy(s.Data, dataIndex, t.Data, 0, idealLength);
                    else
                    {
                        int partLength = s.Data.Length - dataIndex;
                        Array.Copy(s.Data, dataIndex, t.Data, 0, partLength);
                        Array.Clear(t.Data, partLength, t.Data.Length - partLength);
                    }
                }
                else
                {
                    // For a window starting at or before 0, only its in-range tail is copied,
                    // right-aligned at idealLength - dataLimit; the leading part keeps whatever
                    // the buffer already held.
                    Array.Copy(s.Data, 0, t.Data, idealLength - dataLimit, dataLimit);
                }
                #endregion
                #region apply window
                // A Hann window is always applied here; the windowType field is not used in this
                // float path.
                HannWindow.Apply(t.Data);
                #endregion
                #region run DFT
                SignalF dft = rdft.Run(t, frequencyUnits);
                #endregion
                #region set and copy axes on first window
                // The frequency axis is the same for every window, so it is taken from the first
                // result only.
                if (windowIndex == 0)
                {
                    ret.UnitY = dft.UnitX;
                    ret.ScaleY = dft.ScaleX;
                    ret.UnitZ = dft.UnitY;
                }
                #endregion
                #region copy dft data
                for (int j = 0; j < dft.Data.Length; j++)
                    ret.Data[windowIndex, j] = dft.Data[j];
                #endregion
            }
            #endregion

            return ret;
        }

        public override string ToString()
        {
            return "Sliding RDFT";
        }
        #endregion
    }

    /// <summary>
    /// Double-precision counterpart of SlidingRDFTF; here the window shape comes from windowType.
    /// </summary>
    public class SlidingRDFTD
    {
        public const string Name = "Sliding RDFT (Double)";

        #region Fields
        protected WindowTypes windowType;

        protected double windowLength;
        // The RDFT is calculated from this time to this time + window length.
        // Example : windowShift = 0.1 , windowLength = 1 => window[0] = RDFT(0 <= t < 1.0), window[1] = RDFT(0.1 <= t < 1.1).
        // windowLength and windowShift must be in the same units as the X-Axis of the signal.
        protected double windowShift;

        #endregion

        #region Constructors

        /// <summary>
        /// SlidingRDTF work in the same units as input signal.It means that if you have StaticUnits.Time on the x axis
        /// then the window length and window shift parameters must be expressed in time units : 0.1 means 100 ms.
        /// </summary>
        public SlidingRDFTD(WindowTypes windowType, double windowLength, double windowShift)
        {
            this.windowType = windowType;
            this.windowLength = windowLength;
            this.windowShift = windowShift;
        }
        #endregion

        #region Methods
        public Signal2D Run(Signal s)
        {
            try
            {
                return Run(SignalD.Convert(s));
            }
            catch (Exception)
            {
                throw new NotSupportedException("SlidingDFT cannot be applied to signal type " + s.GetType().Name + ".");
            }
        }

        public Signal2D Run(SignalD s)
        {
            #region sample lengths
            // Example: windowLength 1 s at ScaleX 0.001 gives idealLength 1000, which the
            // power-of-two helper turns into the transform length, doubled if it falls short.
            int idealLength = (int)(windowLength / s.ScaleX);
            int length = FFT.GetNearestPow2(idealLength);
            if (length < idealLength) length <<= 1;
            #endregion
            #region data step
            int dataStep = (int)(windowShift / s.ScaleX);
            #endregion
            #region windows
            // Example: 10000 samples with a step of 100 gives 100 windows. Output ScaleX spreads
            // the full X range over them.
            int windowsCount = s.Data.Length / dataStep;
            #endregion
            #region results
            Signal2D ret = new Signal2D(windowsCount, (length >> 1));
            ret.OffsetX = s.OffsetX;
            ret.ScaleX = s.RangeX.Length / windowsCount;
            ret.UnitX = s.UnitX;
            #endregion
            #region temporary signal
            SignalD t = s.CloneEmpty();
            t.Data = new double[length];
            #endregion
            #region initialize window 
            Window window = Window.Create(windowType);
            #endregion
            #region initialize DFT
            RDFTD rdft = new RDFTD(length);
            #endregion
            #region iterate windows
            for (int windowIndex = 0; windowIndex < ret.Data.GetLength(0); windowIndex++)
            {
                #region copy data segment for processing
                // Each window is centred: window k starts half a window before k * dataStep.
                int dataIndex = (windowIndex * dataStep) - (idealLength / 2);
                int dataLimit = dataIndex + idealLength;
                if (dataIndex > 0)
                {
                    // Near the end, only the remaining samples are copied and the rest of the
                    // buffer is cleared to zeros.
                    if (dataLimit < s.Data.Length)
                        Array.Copy(s.Data, dataIndex, t.Data, 0, idealLength);
                    else
                    {
                        int partLength = s.Data.Length - dataIndex;
                        Array.Copy(s.Data, dataIndex, t.Data, 0, partLength);
                        Array.Clear(t.Data, partLength, t.Data.Length - partLength);
                    }
                }
                else
                {
                    Array.Copy(s.Data, 0, t.Data, idealLength - dataLimit, dataLimit);
                }
                #endregion
                #region apply window
                window.Apply(t.Data);
                #endregion
                #region run DFT
                // rdft has length equal to t.Data.Length, so Run's length check passes for every
                // window.
                SignalD dft = rdft.Run(t);
                #endregion
                #region set and copy axes on first window
                if (windowIndex == 0)
                {
                    ret.UnitY = dft.UnitX;
                    ret.ScaleY = dft.ScaleX;
                    ret.UnitZ = dft.UnitY;
                }
                #endregion
                #region copy dft data
                for (int j = 0; j < dft.Data.Length; j++)
                    ret.Data[windowIndex, j] = dft.Data[j];
                #endregion
            }
            #endregion

            return ret;
        }

        public override string ToString()
        {
            return "Sliding RDFT";
        }
        #endregion
    }
    #endregion
}

#endregion

namespace BrivaVik
{
    /// <summary>
    /// Real-to-complex transform in single precision, the float partner of RDFTD: fixed length
    /// 2^order, chosen at construction. Owns pSpec and releases it on Dispose or finalization.
    /// </summary>
    public class RDFTF : IDisposable
    {
        protected IFFT32State pSpec;

        protected int order;

        public int Length
        {
            get { return (int)Math.Pow(2.0, order); }
        }

        public RDFTF(int numSamples)
        {
            order = (int)Math.Log(numSamples, 2);

            if (Math.Pow(2, order) != numSamples)
                throw new ArgumentException("Number of input data samples for RDFTF must be a power of 2.",
                    "numSamples");

            pSpec = SimpleIoC.Current.Resolve<IFFT32State>();
            pSpec.Alloc(order);
        }

        ~RDFTF()
        {
            TearDown();
        }

        public void Dispose()
        {
            TearDown();
            GC.SuppressFinalize(this);
        }

        bool disposed;

        private void TearDown()
        {
            if (disposed) return;
            disposed = true;
            pSpec?.Dispose();
        }

        /// <summary>
        /// Returns N/2 magnitudes for N samples, in the time signal's units; ScaleX becomes the
        /// frequency bin width, and a time X axis becomes a frequency axis.
        /// </summary>
        public SignalF Run(SignalF s)
        {
            return Run(s, BrivaVik.Units.StaticUnits.Frequency);
        }

        /// <summary>
        /// As Run(SignalF), with the X axis of the result in the given frequency unit
        /// (Hz, RPM or CPM; the bin width is converted from Hz).
        /// </summary>
        public SignalF Run(SignalF s, BrivaVik.Units.UnitBase frequencyUnits)
        {
            if (s.Data.Length != Length)
                throw new ArgumentException("RDFTF.Run(...) : signal length does not match number of samples specified in constructor");

            SignalF r = new SignalF(s.Data.Length / 2);
            Ipp32fc[] fft = new Ipp32fc[s.Data.Length / 2 + 2];
            pSpec.Forward(s.Data, fft);
            IMathsComplex imath = (IMathsComplex)SimpleIoC.Current.Resolve<IMaths>();
            imath.Magnitude(fft, r.Data, r.Data.Length);
            r.ScaleX = 0.5 / (s.ScaleX * r.Data.Length);
            r.UnitY = s.UnitY;
            if (s.UnitX.GetType() == BrivaVik.Units.StaticUnits.Time.GetType())
            {
                r.ScaleX = BrivaVik.Units.FrequencyUnitConverter.HzToRpm(r.ScaleX, frequencyUnits);
                r.UnitX = frequencyUnits;
            }
            r.Invalidate();
            return r;
        }

        /// <summary>
        /// The complex spectrum as N/2 + 2 values (the layout Inverse reads); ScaleX is the bin
        /// width.
        /// </summary>
        public ZignalF Forward(SignalF s)
        {
            if (s.Data.Length != Length)
                throw new ArgumentException("RDFTF.Forward(SignalF): signal length does not match number of samples specified in constructor");

            ComplexFloat[] data = new ComplexFloat[s.Data.Length / 2 + 2];
            Ipp32fc[] fft = new Ipp32fc[data.Length];
            pSpec.Forward(s.Data, fft);
            for (int i = 0; i < fft.Length; i++)
                data[i] = new ComplexFloat(fft[i].re, fft[i].im);
            ZignalF z = new ZignalF(data);
            z.ScaleX = 1.0 / (s.ScaleX * s.Data.Length);
            return z;
        }

        /// <summary> N real samples from the N/2 + 2 complex values Forward gives. </summary>
        public SignalF Inverse(ZignalF s)
        {
            if (s == null)
                throw new ArgumentNullException("Inverse(ZignalF) : s cannot be null");
            if (s.Data.Length != Length / 2 + 2)
                throw new ArgumentException("Inverse(ZignalF): input data (ZignalF) length does not match number of samples specified in constructor");

            SignalF outs = new SignalF(Length);
            GCHandle pinned = GCHandle.Alloc(s.Data, GCHandleType.Pinned);
            try
            {
                pSpec.Inverse(pinned.AddrOfPinnedObject(), outs.Data);
            }
            finally
            {
                pinned.Free();
            }
            outs.ScaleX = 1.0 / (s.ScaleX * Length);
            return outs;
        }
    }

    /// <summary> Helpers shared by the transforms. </summary>
    public static class FFT
    {
        /// <summary>
        /// The power of two nearest to n (the larger one on a tie), e.g. 1000 gives 1024 and
        /// 2000 gives 2048; at least 1.
        /// </summary>
        public static int GetNearestPow2(int n)
        {
            if (n <= 1) return 1;
            int upper = 1;
            while (upper < n) upper <<= 1;
            int lower = upper >> 1;
            return (n - lower < upper - n) ? lower : upper;
        }

        /// <summary>
        /// The signal in decibels relative to reference: 20 * log10(|x| / reference) per sample,
        /// so a sample equal to the reference is 0 dB. The result is dimensionless.
        /// </summary>
        public static SignalF ToDecibel(SignalF s, float reference)
        {
            SignalF r = s.Clone();
            for (int i = 0; i < r.Data.Length; i++)
                r.Data[i] = (float)(20.0 * Math.Log10(Math.Abs(r.Data[i]) / reference));
            r.UnitY = BrivaVik.Units.StaticUnits.Unit;
            r.Invalidate();
            return r;
        }
    }
}
