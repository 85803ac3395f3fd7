using BrivaVik.Ranges;
using BrivaVik.Signals;
using System.Collections.Generic;
using VelbebexAuto = Velbebex.Automotive;

namespace CylinderBalance
{
	/// <summary>
	/// Detects injection events in a diesel injector current clamp signal
	/// </summary>
	public class DieselInjectorCurrentClamp
	{
		#region Methods
		/// <summary>
		/// Returns positions of events whose following gap is long; too small an amplitude range
		/// throws NoTriggerFoundException.
		/// </summary>
		public static double[] GetEvents(SignalS signal)
		{
			var sFiltered = SignalF.Convert(signal);

			// Signal amplitude range too small to detect injection events
			if (signal.RangeY.Length < 0.2)
			{
				throw new VelbebexAuto.NoTriggerFoundException(VelbebexAuto.TriggerTypes.CommonRailDiesel);
			}
			
			// Smoothing and rectifying happen in place on the converted copy, so the caller's
			// signal is unchanged.
			VelbebexAuto.DSP.ProcessingFunctions.AverageFilterI(sFiltered, 7);
			VelbebexAuto.SignalExtensions.AbsI(sFiltered);

			// Peaks above 80% of the filtered maximum count as candidates.
			var events = VelbebexAuto.SignalPeakDetector.Detect(sFiltered, (float)(sFiltered.RangeY.High * 0.8));
			var peakSquareListRL = new List<float>();
			
			for (var i = 0; i < events.Length - 1; i++)
			{
				peakSquareListRL.Add((float)(events[i + 1] - events[i]));
			}

			var peakSquareRL = peakSquareListRL.ToArray();
			var minMax = VelbebexAuto.DSP.StatsClass.MinMax(peakSquareRL, 0);

			var npListNRL = new List<double>(peakSquareRL.Length / 2);

			// The first and last gaps are skipped; fewer than three peaks give an empty result.
			for (var i = 1; i < peakSquareRL.Length - 1; i++)
			{
				if (peakSquareRL[i] > minMax.High * 0.8)
				{
					// Keeps the peak that starts the long gap, e.g. gap index 3 (peaks 3
					// to 4) adds peak 3.
					npListNRL.Add(events[i]);
				}
			}

			return npListNRL.ToArray();
		}
		
		#endregion
	}
}
