using System;
using System.Collections;
using System.IO;
using System.Text;
using NorleFen.Performance;
using BrivaVik.Ranges;
using BrivaVik.Units;

namespace Velbebex.Automotive.DSP
{
	/// <summary>
	/// A collection of functions that modify data forms.
	/// </summary>
	public class ProcessingFunctions
	{
		private const double PI2Value = 2 * Math.PI;
		public static double PI2 { get { return PI2Value; } }

		/// <summary>
		/// Detects trigger points of interest.
		/// </summary>
		/// <param name="trigIndex">Index of the trig.</param>
		/// <returns></returns>
		public static int[] FindTriggerPointsOfInterest(int[] trigIndex)
		{
			// Fewer than two indices give null, not an empty array, so callers must check for
			// null.
			if (trigIndex.Length < 2)
			{
				return null;
			}

			ArrayList newTrigPoints = new ArrayList();

			//Calculate Average Pulse time Count difference 
			int pulseTotal = 0;
			int pulseSamples = 0;
			int maxInt = 0;
			for (int index = 0; index < trigIndex.Length - 1; index++)
			{
				int diff = trigIndex[index + 1] - trigIndex[index];
				pulseTotal += diff;
				maxInt = Math.Max(maxInt, diff);
				pulseSamples++;
			}
			if (pulseSamples == 0) { return null; }
			// Integer division truncates the average interval. Example: intervals 10, 10 and 31
			// give an average of 17, so only the interval of 31 is kept.
			int average = pulseTotal / pulseSamples;

			for (int index = 0; index < trigIndex.Length - 1; index++)
			{
				int t0 = trigIndex[index];
				int duration = trigIndex[index + 1] - t0;
				// The position in trigIndex is stored, not the sample index it holds.
				if (duration > average) { newTrigPoints.Add(index); }
			}
			return (int[])newTrigPoints.ToArray(typeof(int));
		}

		/// <summary>
		/// Moving average FIR filter
		/// </summary>
		/// <param name="data">data to be averaged.</param>
		/// <param name="size">size of window.</param>
		/// <returns>data array.</returns>
		public static float[] AverageFilter(float[] data, int size)
		{
			float[] result = new float[data.Length];

			// Edge samples within size/2 of either end stay 0. An even size still sums size+1
			// samples but divides by size.
			for (int j = size / 2; j < data.Length - size / 2; j++)
			{
				float sum = 0;

				for (int k = -(size / 2); k <= (size / 2); k++)
				{
					sum += data[j + k];
				}
				result[j] = sum / size;

			}

			return result;
		}

		public static void AverageFilterI(BrivaVik.Signals.SignalF signal, int size)
		{
			float[] result = new float[signal.Length];

			for (int j = size / 2; j < signal.Length - size / 2; j++)
			{
				float sum = 0;

				for (int k = -(size / 2); k <= (size / 2); k++)
				{
					sum += signal.Data[j + k];
				}
				result[j] = sum / size;

			}

			// The signal's data array is replaced rather than changed in place, and Invalidate
			// refreshes what was derived from it.
			signal.Data = result;
			signal.Invalidate();
		}

		/// <summary>
		/// Performs a biased convolution between 2 input arrays of the same size.
		/// </summary>
		/// <param name="src1"></param>
		/// <param name="src2"></param>
		/// <returns></returns>
		public static float[] Correlation(float[] src1, float[] src2)
		{
			float[] dest = SimpleIoC.Current.Resolve<IFilters>().ConvBiased(src1, src2, 0) ;
			// Element 0 is overwritten with element 1, which needs the result to have at least two
			// elements.
			dest[0] = dest[1]; // Offset shifts it back

			return dest;
		}

		/// <summary>
		/// Convert radians to degrees, constrain angle to be in range
		/// -180 (exclusive) to +180.
		/// </summary>
		/// <param name="angle">The angle.</param>
		public static double RadianToDegree(double angle)
		{
			// Example: 3π/2 rad is 270°, which becomes -90°.
			return CheckAngleDegrees(angle * (180.0 / Math.PI));
		}

		/// <summary>
		/// Constrain angle to be in range -180 ..+180.
		/// </summary>
		/// <param name="degrees">The degrees.</param>
		public static double CheckAngleDegrees(double degrees)
		{
			while (degrees > 180) degrees -= 360;
			while (degrees <= -180) degrees += 360;
			return degrees;
		}

		/// <summary>
		/// Convert degrees to radians, constrain angle between
		/// 0 and 2*pi.
		/// </summary>
		/// <param name="rads">The rads.</param>
		public static double DegreeToRadian(double rads)
		{
			// The parameter is in degrees despite its name. Example: -90° becomes 3π/2.
			return CheckAngle((Math.PI * rads) / 180.0);
		}

		/// <summary>
		/// Constrain angle to be in range 0 .. 2*pi (exclusive).
		/// </summary>
		/// <param name="angle">The angle.</param>
		public static double CheckAngle(double angle)
		{
			while (angle >= PI2Value) angle -= PI2Value;
			while (angle < 0) angle += PI2Value;

			return angle;
		}

		/// <summary>
		/// Detects zero crossings
		/// </summary>
		/// <param name="data">An array containing the data.</param>
		/// <param name="low"> Parameter to include upward zero crossings.</param>
		/// <param name="high">Parameter to include downwards zero crossings.</param>
		/// <returns> Returns an array of ints containing the indexes of the points where the zero crossings occurred</returns>
		public static int[] DetectZeroCrossings(float[] data, bool low, bool high)
		{
			ArrayList low_zero_crossings = new ArrayList();
			ArrayList high_zero_crossing = new ArrayList();

			for (int i = 0; i < data.Length - 1; i++)
			{
				if (high)
				{
					// Samples exactly equal to 0 break a crossing, so 0 between a negative and a
					// positive sample is never counted.
					if (data[i] < 0 && data[i + 1] > 0)
						high_zero_crossing.Add(i);
				}

				if (low)
				{
					if (data[i] > 0 && data[i + 1] < 0)
						low_zero_crossings.Add(i);
				}

			}

			// The result lists the downward crossings first and then the upward ones, so it is not
			// sorted.
			foreach (int j in high_zero_crossing)
				low_zero_crossings.Add(j);

			return (int[])low_zero_crossings.ToArray(typeof(int));

		}

		/// <summary>
		/// Counts the zero crossings.
		/// </summary>
		/// <param name="values">The values.</param>
		/// <param name="length">The length.</param>
		/// <returns></returns>
		public static float ZeroCrossingsCounterIppZCR(float[] values, int length)
		{
			float maxSignOccured;
			SimpleIoC.Current.Resolve<ILevels>().ZeroCrossingIppZCR(values, length, out maxSignOccured);

			return maxSignOccured;
		}// ZeroCrossingsCounterIppZCR

		/// <summary>
		/// Calculate peak to peak ion a float array, without affecting teh original data.
		/// </summary>
		/// <param name="data"></param>
		public static float PeakToPeak(float[] data)
		{
			float min;
			float max;
			SimpleIoC.Current.Resolve<ILevels>().MinMax(data, out min, out max);
			return max - min;
		}

		/// <summary>
		/// Converts a frequency value to an indicated RPM, this has been include in case the input ever goes to a higher resolution.
		/// </summary>
		/// <param name="value"></param>
		public static int FrequencyToRPM(double value)
		{
			// A frequency in Hz times 60 gives revolutions per minute. Example: 12.5 Hz gives 750
			// RPM.
			return (int)Math.Round(value * 60);
		}

		/// <summary>
		/// Reduces the number of data points but averaging incoming data until it fits.
		/// </summary>
		/// <param name="data"></param>
		/// <param name="ratio"></param>
		public static float[] DownSample(float[] data, int ratio)
		{
			return SimpleIoC.Current.Resolve<ILevels>().DownSample(data, ratio);
		}

		/// <summary>
		/// Decimate takes every nth point from the input and places it in the output array, returned to the caller.
		/// </summary>
		/// <param name="data"></param>
		/// <param name="ratio"></param>
		public static float[] Decimate(float[] data, int ratio)
		{
			// Trailing samples that do not fill a whole ratio are dropped. Example: 10 samples
			// with ratio 3 gives indices 0, 3 and 6.
			var returnValue = new float[data.Length / ratio];
			var difference = data.Length % ratio;
			var destPosition = 0;
			for (var position = 0; position < data.Length - difference; position += ratio)
			{
				returnValue[destPosition++] = data[position];
			}

			return returnValue;
		}

		/// <summary>
		/// Returns a data set normalized to the max positive point in the data dataset
		/// </summary>
		/// <param name="data"></param>
		/// <returns></returns>
		public static float[] PositiveNormalizeArray(float[] data)
		{
			var returnValue = new float[data.Length];
			float min;
			float max;
			StatsClass.MinMax(data, out min, out max, 0);
			// A maximum of 0 gives null, not an array. A negative maximum flips the signs of the
			// values.
			if (max == 0) return null;
			for (var position = 0; position < data.Length; position++)
			{
				returnValue[position] = data[position] / max;
			}
			return returnValue;
		}

		/// <summary>
		/// Converts a voltage to a symmetrical range around zero.
		/// </summary>
		/// <param name="voltage">The voltage.</param>
		public static RangeD VoltageToRange(Voltage voltage)
		{
			return new RangeD(-voltage.Value, voltage.Value);
		}

		/// <summary>
		/// Converts the upper end of a range to a voltage.
		/// </summary>
		/// <param name="range">The range.</param>
		public static Voltage RangeToVoltage(RangeD range)
		{
			return new Voltage(range.High);
		}

		/// <summary>
		/// Extracts the resources to a temporary file.
		/// </summary>
		/// <returns></returns>
		public static string ExtractResourcesToTempFile(string data)
		{
			ASCIIEncoding encoding = new System.Text.ASCIIEncoding();
			byte[] defCode = encoding.GetBytes(data);
			// The caller owns the temp file, which is not deleted here. Characters outside ASCII
			// are written as '?'.
			string tempFileName = Path.GetTempFileName();
			using (BinaryWriter bw = new BinaryWriter(System.IO.File.Open(tempFileName, FileMode.Create)))
			{
				bw.Write(defCode);
			}
			return tempFileName;
		}

		/// <summary>
		/// Formula for polynomial function
		/// ax^n + bx^(n-1) + ... + nx^0
		/// </summary>
		public static double EvaluatePolynomial(double x, double[] coefficient, int n)
		{
			// This is Horner's method. coefficient[0] is the highest power, and the array must
			// hold n+1 values.
			double o = coefficient[0];

			for (int i = 1; i <= n; i++)
			{
				o = o * x + coefficient[i];
			}

			return o;
		}

		public static double FilterLessThanNanoValue(double scaledAmplitude)
		{
			// Negative values also become 0, not only values close to zero.
			return scaledAmplitude < 0.000001 ? 0 : scaledAmplitude;
		}
	}
}
