using System;
using System.Collections.Generic;
using NorleFen.Performance;

namespace Velbebex.Automotive.DSP
{
	/// <summary>
	/// Finds indices where the data crosses a threshold, with a hysteresis band so that noise near
	/// the threshold does not report repeated crossings.
	/// </summary>
	public class CrossingPointCalculator
	{
		private readonly float[] yData;

		private double yApertureSize;

		private double yOffset;

		/// <summary>
		/// Initializes a new instance of the <see cref="CrossingPointCalculator"/> class.
		/// </summary>
		/// <param name="data">The data to be used for crossing point calculation.</param>
		public CrossingPointCalculator(float[] data)
		{
			// The input is copied, so later changes to the caller's array do not affect the
			// results.
			yData = new float[data.Length];
			Array.Copy(data, yData, yData.Length);
			CalculateYOffset();
		}

		/// <summary>
		/// Calculates the absolute crossing points based on the specified threshold and hysteresis.
		/// </summary>
		/// <returns>An array of integers representing the absolute crossing points.</returns>
		public int[] CrossingPointsAbsolute()
		{
			// This overload uses the threshold and band from CalculateYOffset.
			return CrossingPointsAbsolute(yOffset, yApertureSize);
		}

		/// <summary>
		/// Calculates the absolute crossing points based on the specified threshold and hysteresis.
		/// </summary>
		/// <param name="threshold">The threshold value.</param>
		/// <param name="hysteresis">The hysteresis value.</param>
		/// <returns>An array of absolute crossing points.</returns>
		public int[] CrossingPointsAbsolute(double threshold, double hysteresis)
		{
			// Each flag records that the data has left the band on one side, which arms detection
			// of the next crossing in the opposite direction.
			bool crossedBelowHysteresis = false, crossedBelowPositiveHysteresis = false;

			List<int> arr = new List<int>();
			for (int index = 0; index < yData.Length; index++)
			{
				crossedBelowHysteresis |= yData[index] < threshold - hysteresis;
				crossedBelowPositiveHysteresis |= yData[index] > threshold + hysteresis;
				if (yData[index] > threshold)
				{
					if (crossedBelowHysteresis)
					{
						// ~index + 1 equals -index, so Math.Abs gives back the plain index. Rising
						// and falling crossings cannot be told apart in the result.
						arr.Add(Math.Abs(~index + 1));
						crossedBelowHysteresis = false;
					}
				}
				else if (yData[index] < threshold)
				{
					if (crossedBelowPositiveHysteresis)
					{
						arr.Add(Math.Abs(index));
						crossedBelowPositiveHysteresis = false;
					}
				}
			}

			return arr.ToArray();
		}

		/// <summary>
		/// Calculates the Y offset for crossing point detection.
		/// </summary>
		private void CalculateYOffset()
		{
			float yMin;
			float yMax;
			SimpleIoC.Current.Resolve<ILevels>().MinMax(yData, out yMin, out yMax);
			float yStd = SimpleIoC.Current.Resolve<IMaths>().StandardDeviation(yData);
			// This is the midpoint between min and max.
			yOffset = (yMax + yMin) / 2.0f;
			// The hysteresis is a fifth of the standard deviation. For example, a standard
			// deviation of 1.0 gives a band of ±0.2.
			yApertureSize = yStd / 5.0f;
		}
	}
}
