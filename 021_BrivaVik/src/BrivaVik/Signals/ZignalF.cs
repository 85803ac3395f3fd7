using System;
using System.IO;
using System.Drawing;
using BrivaVik.Ranges;

namespace BrivaVik.Signals
{
   /// <summary>
   /// ZignalF class defines a Zignal (can be complex) of variables of type  float
   /// </summary>
   public class ZignalF : Zignal
   {
      #region Protected fields

      /// <summary>
      /// Data array
      /// </summary>
      protected ComplexFloat[] data;

      #endregion

      #region Methods

      /// <summary>
      /// Get magnitude of complex float signal 
      /// </summary>
      /// <param name="s"></param>
      /// <returns></returns>
      public static SignalF Magnitude(ZignalF s)
      {
         // The result has as many samples as this signal's data array and keeps its ScaleX;
         // Invalidate marks the new signal's derived values as stale.
         SignalF r = new SignalF(s.data.Length, s.ScaleX, ArrayTools.Magnitude(s.Data));
         r.Invalidate();
         return r;
      }

      /// <summary>
      /// Get magnitude of complex float signal 
      /// </summary>
      /// <param name="s"></param>
      /// <returns></returns>
      public static SignalF Magnitude(ZignalF s, int len)
      {
         // Only the first len samples are used, so len must not exceed the data length; the result
         // keeps ScaleX.
         SignalF r = new SignalF(len, s.ScaleX, ArrayTools.Magnitude(s.Data, len));
         r.Invalidate();
         return r;
      }

      /// <summary>
      /// Get phase of complex float signal 
      /// </summary>
      /// <param name="s"></param>
      /// <returns></returns>
      public static SignalF Phase(ZignalF s)
      {
         return Phase(s, s.Data.Length);
      }

      /// <summary>
      /// Get phase of complex float signal 
      /// </summary>
      /// <param name="s"></param>
      /// <returns></returns>
      public static SignalF Phase(ZignalF s, int len)
      {
         // Each sample becomes its angle from Atan2(Im, Re), in radians between -pi and pi; a zero
         // sample gives 0.
         SignalF r = new SignalF(len, s.ScaleX);
         for (int i = 0; i < len; i++)
         {
            r.Data[i] = (float)Math.Atan2(s.Data[i].Im, s.Data[i].Re);
         }
         r.Invalidate();
         return r;
      }

      /// <summary>
      /// Extract real part of complex signal
      /// </summary>
      /// <returns></returns>
      public static SignalF Real(ZignalF s)
      {
         // Unlike Magnitude and Phase, this passes RangeX rather than ScaleX, and the result has
         // one sample per complex sample.
         SignalF r = new SignalF(s.data.Length, s.RangeX);
         for (int i = 0; i < s.data.Length; i++)
         {
            r.Data[i] = s.data[i].Re;
         }
         r.Invalidate();
         return r;
      }

      /// <summary>
      /// Extract imaginary part of complex signal
      /// </summary>
      /// <returns></returns>
      public static SignalF Imaginary(ZignalF s)
      {
         SignalF r = new SignalF(s.data.Length, s.RangeX);
         for (int i = 0; i < s.data.Length; i++)
         {
            r.Data[i] = s.data[i].Im;
         }
         r.Invalidate();
         return r;
      }

      /// <summary>
      /// Convert a general Zignal to ZignalF
      /// </summary>
      /// <param name="s">general Zignal</param>
      /// <returns>converted signal</returns>
      public static ZignalF Convert(Zignal s)
      {
         // A null argument is rejected before any type test.
         if (s == null)
         {
            throw new ArgumentNullException("the argument s can not be null");
         }

         // A ZignalF is returned as the same instance, so changes to the result also change the
         // argument.
         if (s is ZignalF)
         {
            return (ZignalF)s; // no need to convert here
         }

         if (s is ZignalD)
         {
            return new ZignalF((ZignalD)s);
         }

         // Only ZignalF and ZignalD can be converted; any other Zignal type throws here.
         throw new Exception("The Zignal of the type " + s.GetType().Name + " can not be converted to the type " + typeof(ZignalF).Name);
      }

      #endregion

      #region Constructors
      /// <summary>
      /// Default constructor. Creates signal without data
      /// </summary>
      public ZignalF():base()
      {
      }

      /// <summary>
      /// Copy constructors. Copies class information, but does not use parent class
      /// (parent class does not have constructor that takes array)
      /// </summary>
      /// <param name="data"></param>
      public ZignalF(ComplexFloat[] data)
         : this()
      {
         // The array is shared, not copied, so later changes to it show in this signal; dataArray
         // and data always point to the same array.
         dataArray = this.data = data;
         updated = false;
      }

      /// <summary>
      /// Deep copy constructor
      /// </summary>
      /// <param name="s"></param>
      public ZignalF(ZignalF s)
         : this(s, true)
      {
      }

      /// <summary>
      /// Deep copy constructor
      /// </summary>
      /// <param name="s"></param>
      protected ZignalF(ZignalF s, bool copyData)
         : base(s)
      {
         if (copyData)
         {
            // Clone makes a new array; because ComplexFloat is a value type, the samples are
            // copied too.
            dataArray = data = (ComplexFloat[])s.data.Clone();
         }
         else
         {
            // With copyData false, data stays null and the signal is marked as not updated.
            updated = false;
         }
      }

      /// <summary>
      /// Size constructor
      /// </summary>
      /// <param name="numSamples"></param>
      public ZignalF(int numSamples)
      {
         // All samples start at zero.
         dataArray = data = new ComplexFloat[numSamples];
      }

      /// <summary>
      /// Conversion constructor 
      /// </summary>
      /// <param name="s"></param>
      public ZignalF(ZignalD s)
         : base(s)
      {
         dataArray = data = new ComplexFloat[s.Data.Length];
         for (int i = 0; i < s.Data.Length; i++)
         {
            // Each sample is narrowed to float, so precision beyond float is lost.
            data[i] = (ComplexFloat)s.Data[i];
         }
         updated = false;
      }
      #endregion

      #region Properties
      /// <summary>
      /// Range of the whole signal. Attempt of reading it
      /// will generate exception. Use ScaleX instead
      /// </summary>
      public override RangeD RangeY
      {
         // Reading this always throws, so callers must use ScaleX.
         get
         {
            throw new Exception("Signals of the type ZignalF do not have units for X-axis. Use ScaleX property to set non-unit value for individual samples.");
         }
      }

      /// <summary>
      /// Scaling along Y axis
      /// </summary>
      public override double ScaleY
      {
         get
         {
            return 2.0;
         }
      }

      /// <summary>
      /// Data samples
      /// </summary>
      public ComplexFloat[] Data
      {
         get
         {
            return data;
         }
         set
         {
            // A null array is rejected, so data can become null only through the empty clone
            // constructor.
            if (value == null)
            {
               throw new ArgumentNullException();
            }

            // Both fields are set together so the base class sees the same array.
            dataArray = data = value;
            updated = false;
         }
      }

      #endregion

      #region Methods
      /// <summary>
      /// Update for the data change
      /// </summary>
      public override void Update()
      {
         // Every operation from here to Save always throws for this type; use Magnitude, Phase,
         // Real or Imaginary to get a SignalF that supports them.
         throw new Exception("There is no need to call this method. Use Zignal.ScaleX to set proper scale for data samples." );
      }
      /// <summary>
      /// Resize data buffer
      /// </summary>
      /// <param name="newSize"></param>
      public override void Resize(int newSize)
      {
         throw new Exception("This method does not make sense for the signal of the type ZignalF that consists of the bunch of 0-points. Only buffer capacity will be changed...");
      }
      /// <summary>
      /// Draw signal
      /// </summary>
      /// <param name="g"></param>
      /// <param name="canvas"></param>
      /// <param name="rangeX"></param>
      /// <param name="rangeY"></param>
      /// <param name="clip"></param>
      /// <param name="pen"></param>
      /// <param name="method"></param>
      public override void Draw(Graphics g, Rectangle canvas,
         RangeD rangeX, RangeD rangeY, Rectangle clip, Pen pen, DrawingMethods method)
      {
         throw new Exception("This method is not implemented for the complex signal of the type ZignalF. " + 
            "The reason is: we can not know how to draw the individual sample: using magnitude, phase, real or imaginary. Extract them first and then draw...");
      }

      /// <summary>
      /// Invert vertical scale of signal
      /// </summary>
      public override void Invert()
      {
         throw new Exception("This method can not be implemented for the signal of the type ZignalF that is (x,0) only. Inversion does not make sense");
      }

      /// <summary>
      /// Perform lineat stretch with respect to some reference point
      /// </summary>
      /// <param name="scale"></param>
      /// <param name="center"></param>
      public override void Stretch(double scale, double center)
      {
         throw new Exception("ZignalF is Zignal<float> of (x,0) only. Stretch does not make sense. The reason is we can't call it a stretch of ScaleX variable");
      }

      /// <summary>
      /// Multiplies every sample (real and imaginary part) by scale
      /// </summary>
      public override void Scale(double scale)
      {
         for (int i = 0; i < data.Length; i++)
            data[i] = new ComplexFloat((float)(data[i].Re * scale), (float)(data[i].Im * scale));
         updated = false;
      }

      /// <summary>
      /// Perform left extention by number of samples with some value
      /// </summary>
      /// <param name="numSamples"></param>
      /// <param name="value"></param>
      public override void ExtendLeft(int numSamples, double value)
      {
         throw new Exception("ZignalF is Zignal<float> of (x,0) only. Extend does not make sense. The reason is we can't call it an extention of ScaleX variable");
      }

      /// <summary>
      /// Perform right extention by number of samples with some value
      /// </summary>
      /// <param name="numSamples"></param>
      /// <param name="value"></param>
      public override void ExtendRight(int numSamples, double value)
      {
         throw new Exception("ZignalF is Zignal<float> of (x,0) only. Truncate does not make sense. The reason is we can't call it a truncation of ScaleX variable");
      }

      /// <summary>
      /// Truncate from the left
      /// </summary>
      /// <param name="numSamples"></param>
      public override void TruncateLeft(int numSamples)
      {
         throw new Exception("ZignalF is Zignal<float> of (x,0) only. Truncate does not make sense. The reason is we can't call it a truncation of ScaleX variable");
      }

      /// <summary>
      /// Truncate from the right
      /// </summary>
      /// <param name="numSamples"></param>
      public override void TruncateRight(int numSamples)
      {
         throw new Exception("ZignalF is Zignal<float> of (x,0) only. Truncate does not make sense. The reason is we can't call it a truncation of ScaleX variable");
      }

      /// <summary>
      /// Saving in a binary format
      /// </summary>
      /// <param name="bw"></param>
      public override void Save(BinaryWriter bw)
      {
         throw new Exception("ZignalF is Zignal<float> of (x,0) only. Saving of data does not make sense. The reason is we can't know if they signal represent real and imaginary, or magnitude and phase, or what. Extract these components to save them...");
      }

      /// <summary>
      /// Cloning
      /// </summary>
      /// <returns></returns>
      protected override Signal clone()
      {
         return new ZignalF(this, true);
      }

      /// <summary>
      /// Cloning with no data
      /// </summary>
      /// <returns></returns>
      protected override Signal cloneEmpty()
      {
         return new ZignalF(this, false);
      }

      /// <summary>
      /// Cloning with no data but reserving space
      /// </summary>
      /// <param name="capacity"></param>
      /// <returns></returns>
      protected override Signal cloneEmpty(int capacity)
      {
         // The clone is made without data, then given a zeroed buffer of the requested capacity.
         ZignalF r = new ZignalF(this, false);
         r.dataArray = r.data = new ComplexFloat[capacity];
         r.sampleCount = capacity;

         return r;
      }

      /// <summary>
      /// Resampling
      /// </summary>
      /// <param name="numSamples"></param>
      /// <returns></returns>
      protected override Signal resample(int numSamples)
      {
         // This forwards to the public Resample shown in the base class.
         return Resample(numSamples);
      }
      #endregion
   }
}
